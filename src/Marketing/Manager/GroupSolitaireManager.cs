using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.Shop.Marketing.Manager;

/// <summary>
/// Changes group-solitaire campaigns; saves nothing.
/// </summary>
public class GroupSolitaireManager : ITransientDependency
{
    /// <summary>
    /// Sets the recent-buyer list.
    /// </summary>
    public Task UpdateOrderGoodsJsonAsync(GroupSolitaire groupSolitaire, string orderGoodsJson)
    {
        groupSolitaire.OrderGoodsJson = orderGoodsJson;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds <paramref name="count"/> to the join count.
    /// </summary>
    public Task UpdateJoinCountAsync(GroupSolitaire groupSolitaire, int count)
    {
        groupSolitaire.JoinCount += count;
        return Task.CompletedTask;
    }
}
