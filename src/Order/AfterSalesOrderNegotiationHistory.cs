using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 协商历史: one entry of an after-sales case's negotiation history.
/// </summary>
public class AfterSalesOrderNegotiationHistory : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The case.
    /// </summary>
    public Guid AfterSalesOrderId { get; set; }

    /// <summary>
    /// The case's status at this entry.
    /// </summary>
    public AfterSaleStatus AfterSaleStatus { get; set; }

    /// <summary>
    /// What was said.
    /// </summary>
    public string? Content { get; set; }

    /// <summary>
    /// Images shown with it.
    /// </summary>
    public string? Images { get; set; }

    /// <summary>
    /// Who said it.
    /// </summary>
    public OperatorType OperatorType { get; set; }

    /// <summary>
    /// When.
    /// </summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// Repository of <see cref="AfterSalesOrderNegotiationHistory"/>.
/// </summary>
public interface IAfterSalesOrderNegotiationHistoryRepository : IRepository<AfterSalesOrderNegotiationHistory, Guid>
{
}
