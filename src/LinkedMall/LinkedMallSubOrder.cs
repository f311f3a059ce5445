using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.LinkedMall;

/// <summary>
/// A purchase order placed with LinkedMall, the supplier's distribution platform.
/// </summary>
public class LinkedMallSubOrder : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }
}

/// <summary>
/// Repository of <see cref="LinkedMallSubOrder"/>.
/// </summary>
public interface ILinkedMallSubOrderRepository : IRepository<LinkedMallSubOrder, Guid>
{
}
