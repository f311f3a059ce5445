namespace QuaviNia.XTime.Shop.Distribution.Dto;

/// <summary>
/// JobParam of ShopDistributionCommissionCalcJob.
/// </summary>
public class ShopDistributionCommissionCalcJobArgs
{
    /// <summary>
    /// The tenant whose commissions are calculated.
    /// </summary>
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The site whose orders earn them.
    /// </summary>
    public string? SiteCode { get; set; }
}
