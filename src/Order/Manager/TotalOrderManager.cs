using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order.Manager;

/// <summary>
/// Changes total orders, orders and order lines; saves nothing.
/// </summary>
public class TotalOrderManager : ITransientDependency
{
    /// <summary>
    /// Sets the total order's status.
    /// </summary>
    public Task UpdateShopTotalOrderStatus(TotalOrders totalOrder, OrderStatus status)
    {
        totalOrder.Status = status;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the order's status.
    /// </summary>
    public Task UpdateShopOrderStatus(Orders order, OrderStatus status)
    {
        order.Status = status;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the order line's status.
    /// </summary>
    public Task UpdateShopOrderGoodsOrderStatus(OrderGoods orderGoods, OrderStatus status)
    {
        orderGoods.OrderStatus = status;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the order line's after-sales status.
    /// </summary>
    public Task UpdateShopOrderGoodsAfterSaleStatus(OrderGoods orderGoods, AfterSaleStatus afterSaleStatus)
    {
        orderGoods.AfterSaleStatus = afterSaleStatus;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets when the total order was signed.
    /// </summary>
    public Task UpdateShopTotalOrderSignTime(TotalOrders totalOrder, DateTime signTime)
    {
        totalOrder.SignTime = signTime;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets when the order was signed.
    /// </summary>
    public Task UpdateShopOrderSignTime(Orders order, DateTime signTime)
    {
        order.SignTime = signTime;
        return Task.CompletedTask;
    }
}
