using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.Shop.Marketing.Manager;

/// <summary>
/// Changes group-solitaire goods; saves nothing.
/// </summary>
public class GroupSolitaireGoodsManager : ITransientDependency
{
    /// <summary>
    /// Adds <paramref name="count"/> to the purchase count.
    /// </summary>
    public Task UpdatePurchaseCountAsync(GroupSolitaireGoods groupSolitaireGoods, int count)
    {
        groupSolitaireGoods.PurchaseCount += count;
        return Task.CompletedTask;
    }
}
