using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Shop.User;

/// <summary>
/// Repository of the shop's users.
/// </summary>
public interface IUsersRepository : IRepository<IdentityUser, Guid>
{
}
