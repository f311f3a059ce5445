using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Shop.User;

/// <summary>
/// 用户优惠券: a coupon a user holds.
/// </summary>
public class UserCoupons : Entity<Guid>, IMultiTenant
{
    /// <inheritdoc />
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The user.
    /// </summary>
    public Guid UserId { get; set; }

    /// <summary>
    /// The coupon.
    /// </summary>
    public Guid CouponsId { get; set; }

    /// <summary>
    /// Whether it has been used.
    /// </summary>
    public bool IsUsed { get; set; }

    /// <summary>
    /// Valid from.
    /// </summary>
    public DateTime ValidityStartTime { get; set; }

    /// <summary>
    /// Valid until.
    /// </summary>
    public DateTime ValidityEndTime { get; set; }
}

/// <summary>
/// Repository of <see cref="UserCoupons"/>.
/// </summary>
public interface IUserCouponsRepository : IRepository<UserCoupons, Guid>
{
}
