// Stand-in for ABP's Volo.Abp.Identity.Domain package, which is not served here.
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Identity;

/// <summary>
/// A user of the shop.
/// </summary>
public class IdentityUser : AggregateRoot<Guid>
{
    /// <summary>
    /// The user's name.
    /// </summary>
    public virtual string? Name { get; set; }
}
