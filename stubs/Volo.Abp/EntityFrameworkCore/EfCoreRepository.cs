// Stand-in for ABP's Volo.Abp.EntityFrameworkCore package, which is not served here.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore;

/// <summary>
/// A repository over the scoped <typeparamref name="TDbContext"/>. A write is saved at once, as ABP
/// saves a repository call made outside a unit of work, whatever autoSave says; inside one, it is
/// saved when the unit of work completes.
/// </summary>
public abstract class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>, ITransientDependency
    where TDbContext : DbContext
    where TEntity : Entity<TKey>
{
    private readonly TDbContext _dbContext;

    protected EfCoreRepository(TDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <inheritdoc />
    public Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate)
    {
        return _dbContext.Set<TEntity>().Where(predicate).ToListAsync();
    }

    /// <inheritdoc />
    public Task<IQueryable<TEntity>> GetQueryableAsync()
    {
        return Task.FromResult<IQueryable<TEntity>>(_dbContext.Set<TEntity>());
    }

    /// <inheritdoc />
    public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
    {
        _dbContext.Add(entity);
        await SaveChangesAsync();
        return entity;
    }

    /// <inheritdoc />
    public async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
    {
        _dbContext.AddRange(entities);
        await SaveChangesAsync();
    }

    /// <inheritdoc />
    public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
    {
        _dbContext.Update(entity);
        await SaveChangesAsync();
        return entity;
    }

    /// <inheritdoc />
    public async Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
    {
        _dbContext.UpdateRange(entities);
        await SaveChangesAsync();
    }

    private Task SaveChangesAsync()
    {
        if (UnitOfWork.Current == null) return _dbContext.SaveChangesAsync();
        UnitOfWork.Current.Add(_dbContext);
        return Task.CompletedTask;
    }
}
