using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 订单商品: one line of an <see cref="Orders"/>.
/// </summary>
public class OrderGoods : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The order.
    /// </summary>
    public Guid OrderId { get; set; }

    /// <summary>
    /// The goods.
    /// </summary>
    public Guid GoodsId { get; set; }

    /// <summary>
    /// The goods' name when ordered.
    /// </summary>
    public string? GoodsName { get; set; }

    /// <summary>
    /// The SKU.
    /// </summary>
    public Guid SKUId { get; set; }

    /// <summary>
    /// How many.
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// Unit price.
    /// </summary>
    public decimal Price { get; set; }

    /// <summary>
    /// The distributor's share of the line's amount.
    /// </summary>
    public decimal CommissionRate { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public OrderStatus OrderStatus { get; set; }

    /// <summary>
    /// 售后状态; null while the line has no after-sales case.
    /// </summary>
    public AfterSaleStatus? AfterSaleStatus { get; set; }
}

/// <summary>
/// Repository of <see cref="OrderGoods"/>.
/// </summary>
public interface IOrderGoodsRepository : IRepository<OrderGoods, Guid>
{
}
