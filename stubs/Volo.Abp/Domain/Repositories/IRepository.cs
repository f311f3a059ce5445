// Stand-in for ABP's Volo.Abp.Ddd.Domain package, which is not served here.
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories;

/// <summary>
/// Reads and writes the entities of one type.
/// </summary>
public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
{
    /// <summary>
    /// The entities that match <paramref name="predicate"/>.
    /// </summary>
    Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate);

    /// <summary>
    /// A queryable over the entities, usable while the current scope lives.
    /// </summary>
    Task<IQueryable<TEntity>> GetQueryableAsync();

    /// <summary>
    /// Inserts one entity.
    /// </summary>
    Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);

    /// <summary>
    /// Inserts the entities.
    /// </summary>
    Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);

    /// <summary>
    /// Updates one entity.
    /// </summary>
    Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);

    /// <summary>
    /// Updates the entities.
    /// </summary>
    Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);
}
