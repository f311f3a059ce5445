// Stand-in for ABP's Volo.Abp.Uow package, which is not served here. The jobs only receive it;
// each repository write is saved at once instead.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow;

/// <summary>
/// Units of work; nothing here begins one.
/// </summary>
public class UnitOfWorkManager : ISingletonDependency
{
}
