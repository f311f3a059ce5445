using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.LinkedMall;

/// <summary>
/// The refund request made with LinkedMall for an after-sales case.
/// </summary>
public class LinkedMallSubOrderAfterSale : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The after-sales case.
    /// </summary>
    public Guid AfterSaleOrderId { get; set; }

    /// <summary>
    /// LinkedMall's main distribution order.
    /// </summary>
    public string? MainDistributionOrderId { get; set; }

    /// <summary>
    /// LinkedMall's sub distribution order.
    /// </summary>
    public string? SubDistributionOrderId { get; set; }

    /// <summary>
    /// LinkedMall's dispute, the refund request.
    /// </summary>
    public string? DisputeId { get; set; }
}

/// <summary>
/// Repository of <see cref="LinkedMallSubOrderAfterSale"/>.
/// </summary>
public interface ILinkedMallSubOrderAfterSaleRepository : IRepository<LinkedMallSubOrderAfterSale, Guid>
{
}
