using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Distribution;

/// <summary>
/// 分销佣金: the commission one order line earns its distributor.
/// </summary>
public class DistributionCommission : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The order.
    /// </summary>
    public Guid OrderId { get; set; }

    /// <summary>
    /// The order line.
    /// </summary>
    public Guid OrderGoodsId { get; set; }

    /// <summary>
    /// The distributor.
    /// </summary>
    public Guid DistributorId { get; set; }

    /// <summary>
    /// The order's site.
    /// </summary>
    public string? SiteCode { get; set; }

    /// <summary>
    /// 佣金
    /// </summary>
    public decimal Amount { get; set; }
}

/// <summary>
/// Repository of <see cref="DistributionCommission"/>.
/// </summary>
public interface IDistributionCommissionRepository : IRepository<DistributionCommission, Guid>
{
}
