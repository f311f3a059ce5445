using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order.Manager;

/// <summary>
/// Keeps the negotiation history of after-sales cases.
/// </summary>
public class AfterSalesOrderRecordsManager : ITransientDependency
{
    private readonly IAfterSalesOrderNegotiationHistoryRepository _negotiationHistoryRepository;

    public AfterSalesOrderRecordsManager(IAfterSalesOrderNegotiationHistoryRepository negotiationHistoryRepository)
    {
        _negotiationHistoryRepository = negotiationHistoryRepository;
    }

    /// <summary>
    /// Stores one history entry of the case at the record's status; an empty content takes the
    /// record's remark.
    /// </summary>
    public async Task NegotiationHistory(AfterSalesOrders afterSalesOrder, AfterSalesOrderRecords afterSalesOrderRecord, string images, string content, OperatorType operatorType)
    {
        await _negotiationHistoryRepository.InsertAsync(new AfterSalesOrderNegotiationHistory
        {
            AfterSalesOrderId = afterSalesOrder.Id,
            AfterSaleStatus = afterSalesOrderRecord.AfterSaleStatus,
            Content = string.IsNullOrEmpty(content) ? afterSalesOrderRecord.Remark : content,
            Images = images,
            OperatorType = operatorType,
            CreateTime = DateTime.Now
        });
    }
}
