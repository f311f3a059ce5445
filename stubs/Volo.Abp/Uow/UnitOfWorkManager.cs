// Stand-in for ABP's Volo.Abp.Uow package, which is not served here. Repository writes made inside
// a unit of work are saved together when it completes; outside one, each is saved at once.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow;

/// <summary>
/// Begins units of work.
/// </summary>
public class UnitOfWorkManager : ISingletonDependency
{
    /// <summary>
    /// Begins a unit of work for the calling code; it ends when it is disposed.
    /// </summary>
    public IUnitOfWork Begin()
    {
        return new UnitOfWork();
    }
}

/// <summary>
/// A unit of work: <see cref="CompleteAsync"/> saves the writes made inside it, each DbContext's in
/// one transaction; disposed before that, it drops them.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    /// <summary>
    /// Saves the writes made inside the unit of work.
    /// </summary>
    Task CompleteAsync();
}

internal class UnitOfWork : IUnitOfWork
{
    private static readonly AsyncLocal<UnitOfWork?> _current = new();
    private readonly UnitOfWork? _outer = _current.Value;
    private readonly HashSet<DbContext> _dbContexts = new();
    private bool _isCompleted;

    public UnitOfWork()
    {
        _current.Value = this;
    }

    /// <summary>
    /// The unit of work the calling code runs in, if any.
    /// </summary>
    public static UnitOfWork? Current => _current.Value;

    /// <summary>
    /// Keeps <paramref name="dbContext"/>'s writes until the unit of work completes.
    /// </summary>
    public void Add(DbContext dbContext)
    {
        _dbContexts.Add(dbContext);
    }

    /// <inheritdoc />
    public async Task CompleteAsync()
    {
        foreach (var dbContext in _dbContexts)
        {
            await dbContext.SaveChangesAsync();
        }
        _isCompleted = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        if (!_isCompleted)
        {
            foreach (var dbContext in _dbContexts)
            {
                dbContext.ChangeTracker.Clear();
            }
        }
        _current.Value = _outer;
    }
}
