using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Order.Enums;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 订单: one order of a <see cref="TotalOrders"/>.
/// </summary>
public class Orders : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The total order.
    /// </summary>
    public Guid TotalOrderId { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public OrderStatus Status { get; set; }

    /// <summary>
    /// 支付状态
    /// </summary>
    public PaymentStatus PaymentStatus { get; set; }

    /// <summary>
    /// When it was paid.
    /// </summary>
    public DateTime? PayDate { get; set; }

    /// <summary>
    /// When it was signed.
    /// </summary>
    public DateTime? SignTime { get; set; }

    /// <summary>
    /// The buyer.
    /// </summary>
    public Guid CreatorId { get; set; }

    /// <summary>
    /// The distributor who earns commission on it, if any.
    /// </summary>
    public Guid? DistributorId { get; set; }

    /// <summary>
    /// The site it was placed on.
    /// </summary>
    public string? SiteCode { get; set; }
}

/// <summary>
/// Repository of <see cref="Orders"/>.
/// </summary>
public interface IOrdersRepository : IRepository<Orders, Guid>
{
}
