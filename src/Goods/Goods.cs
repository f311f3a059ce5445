using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Goods;

/// <summary>
/// 商品
/// </summary>
public class Goods : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 商品状态
    /// </summary>
    public GoodsStatus Status { get; set; }

    /// <summary>
    /// 上架方式
    /// </summary>
    public GoodsOpeningTimeType OpeningTimeType { get; set; }

    /// <summary>
    /// When timed goods go on sale.
    /// </summary>
    public DateTime? OpeningTime { get; set; }
}

/// <summary>
/// Repository of <see cref="Goods"/>.
/// </summary>
public interface IGoodsRepository : IRepository<Goods, Guid>
{
}
