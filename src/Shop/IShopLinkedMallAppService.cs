using QuaviNia.XTime.Shop.Shop.Dto.LinkedMall;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Calls to LinkedMall, the supplier's distribution platform.
/// </summary>
public interface IShopLinkedMallAppService
{
    /// <summary>
    /// Asks LinkedMall to withdraw a refund request; returns its answer, or string.Empty when the
    /// call fails.
    /// </summary>
    Task<string> CancelRefund4DistributionAsync(CancelRefund4DistributionRequestDto input);
}
