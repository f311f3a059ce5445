using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 售后订单: an after-sales case on one order line.
/// </summary>
public class AfterSalesOrders : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 售后状态
    /// </summary>
    public AfterSaleStatus AfterSaleStatus { get; set; }

    /// <summary>
    /// 售后类型
    /// </summary>
    public AfterSaleType AfterSaleType { get; set; }

    /// <summary>
    /// The order of the line.
    /// </summary>
    public Guid OrderId { get; set; }

    /// <summary>
    /// The order line (<see cref="OrderGoods"/>) the case is about.
    /// </summary>
    public Guid ShopOrderGoodsId { get; set; }

    /// <summary>
    /// When the case was cancelled.
    /// </summary>
    public DateTime? CloseTime { get; set; }

    /// <summary>
    /// When the case was completed.
    /// </summary>
    public DateTime? FinishTime { get; set; }
}

/// <summary>
/// Repository of <see cref="AfterSalesOrders"/>.
/// </summary>
public interface IAfterSalesOrdersRepository : IRepository<AfterSalesOrders, Guid>
{
}
