using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 团购订单: links a total order to the group-buy coupon it used.
/// </summary>
public class OrderGroupon : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The total order.
    /// </summary>
    public Guid TotalOrderId { get; set; }

    /// <summary>
    /// The group-buy coupon.
    /// </summary>
    public Guid GrouponId { get; set; }
}

/// <summary>
/// Repository of <see cref="OrderGroupon"/>.
/// </summary>
public interface IOrderGrouponRepository : IRepository<OrderGroupon, Guid>
{
}
