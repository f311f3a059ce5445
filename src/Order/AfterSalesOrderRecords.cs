using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Order;

/// <summary>
/// 售后订单操作记录: one status change of an after-sales case.
/// </summary>
public class AfterSalesOrderRecords : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The case.
    /// </summary>
    public Guid AfterSalesOrderId { get; set; }

    /// <summary>
    /// The status the case entered.
    /// </summary>
    public AfterSaleStatus AfterSaleStatus { get; set; }

    /// <summary>
    /// Why it changed.
    /// </summary>
    public string? Remark { get; set; }

    /// <summary>
    /// Who changed it.
    /// </summary>
    public OperatorType OperatorType { get; set; }

    /// <summary>
    /// When it changed.
    /// </summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// Repository of <see cref="AfterSalesOrderRecords"/>.
/// </summary>
public interface IAfterSalesOrderRecordsRepository : IRepository<AfterSalesOrderRecords, Guid>
{
}
