using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.Marketing;

/// <summary>
/// 群接龙商品: one SKU offered in a <see cref="GroupSolitaire"/>.
/// </summary>
public class GroupSolitaireGoods : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The campaign.
    /// </summary>
    public Guid GroupSolitaireId { get; set; }

    /// <summary>
    /// The SKU.
    /// </summary>
    public Guid SkuId { get; set; }

    /// <summary>
    /// 购买数
    /// </summary>
    public int PurchaseCount { get; set; }
}

/// <summary>
/// Repository of <see cref="GroupSolitaireGoods"/>.
/// </summary>
public interface IGroupSolitaireGoodsRepository : IRepository<GroupSolitaireGoods, Guid>
{
}
