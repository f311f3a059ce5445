using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>
/// 拼团订单: a total order placed in a <see cref="MarketingGroupBuy"/>.
/// </summary>
public class MarketingGroupBuyOrder : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The campaign.
    /// </summary>
    public Guid GroupBuyId { get; set; }

    /// <summary>
    /// The total order.
    /// </summary>
    public Guid TotalOrderId { get; set; }

    /// <summary>
    /// 支付状态
    /// </summary>
    public ShopPaymentStatus PaymentStatus { get; set; }
}

/// <summary>
/// Repository of <see cref="MarketingGroupBuyOrder"/>.
/// </summary>
public interface IMarketingGroupBuyOrderRepository : IRepository<MarketingGroupBuyOrder, Guid>
{
}
