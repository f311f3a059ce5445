using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Marketing.Manager;

/// <summary>
/// Changes group-buy campaigns; saves nothing.
/// </summary>
public class MarketingGroupBuyManager : ITransientDependency
{
    /// <summary>
    /// Sets the campaign's status.
    /// </summary>
    public Task UpdateStatus(MarketingGroupBuy marketingGroupBuy, ShopMarketingGroupBuyStatus status)
    {
        marketingGroupBuy.Status = status;
        return Task.CompletedTask;
    }
}
