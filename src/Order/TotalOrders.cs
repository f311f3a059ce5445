using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 合单: what a buyer checks out at once; holds one or more <see cref="Orders"/>.
/// </summary>
public class TotalOrders : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public OrderStatus Status { get; set; }

    /// <summary>
    /// When an unpaid order is closed.
    /// </summary>
    public DateTime CloseTime { get; set; }

    /// <summary>
    /// When a completed order is signed; <see cref="DateTime.MinValue"/> when not set.
    /// </summary>
    public DateTime FinishTime { get; set; }

    /// <summary>
    /// When it was signed.
    /// </summary>
    public DateTime? SignTime { get; set; }

    /// <summary>
    /// The buyer.
    /// </summary>
    public Guid CreatorId { get; set; }
}

/// <summary>
/// Repository of <see cref="TotalOrders"/>.
/// </summary>
public interface ITotalOrdersRepository : IRepository<TotalOrders, Guid>
{
}
