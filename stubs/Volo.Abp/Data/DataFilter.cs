// Stand-in for ABP's Volo.Abp.Data package, which is not served here.
using System.Collections.Immutable;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Data;

/// <summary>
/// Switches data filters, such as the tenant filter of <c>IMultiTenant</c>, on and off.
/// </summary>
public interface IDataFilter
{
    /// <summary>
    /// Turns the filter off until the result is disposed.
    /// </summary>
    IDisposable Disable<TFilter>() where TFilter : class;

    /// <summary>
    /// Whether the filter is on; every filter is on unless disabled.
    /// </summary>
    bool IsEnabled<TFilter>() where TFilter : class;
}

/// <summary>
/// Keeps the disabled filters per asynchronous flow.
/// </summary>
public class DataFilter : IDataFilter, ISingletonDependency
{
    private readonly AsyncLocal<ImmutableHashSet<Type>?> _disabled = new();

    /// <inheritdoc />
    public IDisposable Disable<TFilter>() where TFilter : class
    {
        var previous = _disabled.Value;
        _disabled.Value = (previous ?? ImmutableHashSet<Type>.Empty).Add(typeof(TFilter));
        return new DisposeAction(() => _disabled.Value = previous);
    }

    /// <inheritdoc />
    public bool IsEnabled<TFilter>() where TFilter : class => _disabled.Value?.Contains(typeof(TFilter)) != true;
}
