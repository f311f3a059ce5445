namespace QuaviNia.XTime.Shop.Shop.Dto;

/// <summary>
/// One entry of a group-solitaire campaign's recent-buyer list.
/// </summary>
public class ShopGroupSolitaireGoodsConfig
{
    /// <summary>
    /// When the order was paid.
    /// </summary>
    public DateTime? PayDate { get; set; }

    /// <summary>
    /// The goods bought.
    /// </summary>
    public Guid GoodsId { get; set; }

    /// <summary>
    /// The goods' name.
    /// </summary>
    public string? GoodsName { get; set; }

    /// <summary>
    /// How many.
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// The buyer.
    /// </summary>
    public Guid? UserId { get; set; }

    /// <summary>
    /// The buyer's name.
    /// </summary>
    public string? UserName { get; set; }

    /// <summary>
    /// The buyer's avatar.
    /// </summary>
    public string? Avatar { get; set; }
}
