namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Order services.
/// </summary>
public interface IShopOrdersAppService
{
    /// <summary>
    /// Puts the order's lines back on stock; returns whether any stock was put back.
    /// </summary>
    Task<bool> UpdateShopGoodsStockFunctionAsync(Guid orderId);
}
