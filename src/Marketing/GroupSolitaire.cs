using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>
/// 群接龙: a group-solitaire campaign.
/// </summary>
public class GroupSolitaire : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The recent buyers, a JSON list of ShopGroupSolitaireGoodsConfig.
    /// </summary>
    public string? OrderGoodsJson { get; set; }

    /// <summary>
    /// 参与人数
    /// </summary>
    public int JoinCount { get; set; }
}

/// <summary>
/// Repository of <see cref="GroupSolitaire"/>.
/// </summary>
public interface IGroupSolitaireRepository : IRepository<GroupSolitaire, Guid>
{
}
