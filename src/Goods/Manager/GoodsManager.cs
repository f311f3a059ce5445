using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Goods.Manager;

/// <summary>
/// Changes goods; saves nothing.
/// </summary>
public class GoodsManager : ITransientDependency
{
    /// <summary>
    /// Sets the goods' status.
    /// </summary>
    public Task UpdateStatusAsync(Goods goods, GoodsStatus status)
    {
        goods.Status = status;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets how the goods go on sale.
    /// </summary>
    public Task UpdateOpeningTimeTypeAsync(Goods goods, GoodsOpeningTimeType openingTimeType)
    {
        goods.OpeningTimeType = openingTimeType;
        return Task.CompletedTask;
    }
}
