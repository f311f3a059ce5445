using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.Shop.Marketing.Manager;

/// <summary>
/// Changes group-solitaire orders; saves nothing.
/// </summary>
public class GroupSolitaireOrderManager : ITransientDependency
{
    /// <summary>
    /// Sets whether the campaign's counts include the order.
    /// </summary>
    public Task UpdateIsSynchronousAsync(GroupSolitaireOrder groupSolitaireOrder, bool isSynchronous)
    {
        groupSolitaireOrder.IsSynchronous = isSynchronous;
        return Task.CompletedTask;
    }
}
