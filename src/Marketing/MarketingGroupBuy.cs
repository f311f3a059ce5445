using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>
/// 拼团活动: a group-buy campaign.
/// </summary>
public class MarketingGroupBuy : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 拼团状态
    /// </summary>
    public ShopMarketingGroupBuyStatus Status { get; set; }

    /// <summary>
    /// When it ends.
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// Whether the group assembled.
    /// </summary>
    public bool IsAssembleGroup { get; set; }
}

/// <summary>
/// Repository of <see cref="MarketingGroupBuy"/>.
/// </summary>
public interface IMarketingGroupBuyRepository : IRepository<MarketingGroupBuy, Guid>
{
}
