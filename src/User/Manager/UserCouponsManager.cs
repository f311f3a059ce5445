using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.Shop.User.Manager;

/// <summary>
/// Changes users' coupons; saves nothing.
/// </summary>
public class UserCouponsManager : ITransientDependency
{
    /// <summary>
    /// Sets whether the coupon has been used.
    /// </summary>
    public Task UpdateIsUsedAsync(UserCoupons userCoupons, bool isUsed)
    {
        userCoupons.IsUsed = isUsed;
        return Task.CompletedTask;
    }
}
