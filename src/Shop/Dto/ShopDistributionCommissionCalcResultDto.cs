namespace QuaviNia.XTime.Shop.Shop.Dto;

/// <summary>
/// What one commission calculation wrote.
/// </summary>
public class ShopDistributionCommissionCalcResultDto
{
    /// <summary>
    /// How many commissions were written.
    /// </summary>
    public int CommissionCount { get; set; }

    /// <summary>
    /// Their sum.
    /// </summary>
    public decimal CommissionAmount { get; set; }
}
