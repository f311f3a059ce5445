using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order.Manager;

/// <summary>
/// Changes after-sales cases; saves nothing.
/// </summary>
public class AfterSalesOrdersManager : ITransientDependency
{
    /// <summary>
    /// Sets the case's status as the system; returns the record of that change, to be inserted.
    /// </summary>
    public Task<AfterSalesOrderRecords> SystemUpdateAfterSaleStatus(AfterSalesOrders afterSalesOrder, AfterSaleStatus afterSaleStatus, string remark, OperatorType operatorType)
    {
        afterSalesOrder.AfterSaleStatus = afterSaleStatus;
        return Task.FromResult(new AfterSalesOrderRecords
        {
            AfterSalesOrderId = afterSalesOrder.Id,
            AfterSaleStatus = afterSaleStatus,
            Remark = remark,
            OperatorType = operatorType,
            CreateTime = DateTime.Now
        });
    }

    /// <summary>
    /// Sets when the case was cancelled.
    /// </summary>
    public Task UpdateAfterSaleOrderCloseTime(AfterSalesOrders afterSalesOrder, DateTime closeTime)
    {
        afterSalesOrder.CloseTime = closeTime;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets when the case was completed.
    /// </summary>
    public Task UpdateAfterSaleOrderFinishTime(AfterSalesOrders afterSalesOrder, DateTime finishTime)
    {
        afterSalesOrder.FinishTime = finishTime;
        return Task.CompletedTask;
    }
}
