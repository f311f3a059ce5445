using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>
/// 群接龙订单: an order placed in a <see cref="GroupSolitaire"/>.
/// </summary>
public class GroupSolitaireOrder : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The campaign.
    /// </summary>
    public Guid GroupSolitaireId { get; set; }

    /// <summary>
    /// The order.
    /// </summary>
    public Guid OrderId { get; set; }

    /// <summary>
    /// Whether the campaign's counts include it.
    /// </summary>
    public bool IsSynchronous { get; set; }
}

/// <summary>
/// Repository of <see cref="GroupSolitaireOrder"/>.
/// </summary>
public interface IGroupSolitaireOrderRepository : IRepository<GroupSolitaireOrder, Guid>
{
}
