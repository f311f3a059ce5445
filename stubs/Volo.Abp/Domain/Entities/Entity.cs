// Stand-in for ABP's Volo.Abp.Ddd.Domain package, which is not served here.
namespace Volo.Abp.Domain.Entities;

/// <summary>
/// An entity with a key of type <typeparamref name="TKey"/>.
/// </summary>
public abstract class Entity<TKey>
{
    /// <summary>
    /// The entity's key; a Guid key left empty is filled in when the entity is inserted.
    /// </summary>
    public virtual TKey Id { get; set; } = default!;
}

/// <summary>
/// The root of an aggregate; carries extra properties beside its mapped ones.
/// </summary>
public abstract class AggregateRoot<TKey> : Entity<TKey>
{
    /// <summary>
    /// Properties the entity has no column of its own for; stored as JSON.
    /// </summary>
    public virtual Dictionary<string, object?> ExtraProperties { get; set; } = new();
}
