using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Enum;

namespace QuaviNia.XTime.Shop.Goods.Manager;

/// <summary>
/// Changes SKUs; saves nothing.
/// </summary>
public class GoodsSKUManager : ITransientDependency
{
    /// <summary>
    /// Sets the SKU's status.
    /// </summary>
    public Task UpdateStatusAsync(GoodsSku goodsSku, GoodsStatus status)
    {
        goodsSku.Status = status;
        return Task.CompletedTask;
    }
}
