using QuaviNia.XTime.Shop.Shop.Dto;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Distribution services.
/// </summary>
public interface IShopDistributionAppService
{
    /// <summary>
    /// Writes the current tenant's distribution commissions for the site's orders signed from
    /// <paramref name="begin"/> to <paramref name="end"/>.
    /// </summary>
    Task<ShopDistributionCommissionCalcResultDto> CommissionCalcFunctionAsync(DateTime begin, DateTime end, string? siteCode);
}
