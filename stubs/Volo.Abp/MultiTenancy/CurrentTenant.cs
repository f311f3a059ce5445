// Stand-in for ABP's Volo.Abp.MultiTenancy packages, which are not served here.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

/// <summary>
/// An entity that belongs to a tenant; a null tenant is the host.
/// </summary>
public interface IMultiTenant
{
    /// <summary>
    /// The tenant the entity belongs to.
    /// </summary>
    Guid? TenantId { get; }
}

/// <summary>
/// The tenant that the current flow of work runs for.
/// </summary>
public interface ICurrentTenant
{
    /// <summary>
    /// The current tenant's id; null for the host.
    /// </summary>
    Guid? Id { get; }

    /// <summary>
    /// Makes <paramref name="id"/> the current tenant until the result is disposed.
    /// </summary>
    IDisposable Change(Guid? id);
}

/// <summary>
/// Keeps the current tenant per asynchronous flow.
/// </summary>
public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private readonly AsyncLocal<Guid?> _id = new();

    /// <inheritdoc />
    public Guid? Id => _id.Value;

    /// <inheritdoc />
    public IDisposable Change(Guid? id)
    {
        var previousId = _id.Value;
        _id.Value = id;
        return new DisposeAction(() => _id.Value = previousId);
    }
}
