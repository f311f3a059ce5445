using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Goods;

/// <summary>
/// 商品规格: one SKU of a <see cref="Goods"/>.
/// </summary>
public class GoodsSku : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The goods.
    /// </summary>
    public Guid GoodsId { get; set; }

    /// <summary>
    /// 商品状态
    /// </summary>
    public GoodsStatus Status { get; set; }

    /// <summary>
    /// 库存
    /// </summary>
    public int Stock { get; set; }
}

/// <summary>
/// Repository of <see cref="GoodsSku"/>.
/// </summary>
public interface IGoodsSkuRepository : IRepository<GoodsSku, Guid>
{
}
