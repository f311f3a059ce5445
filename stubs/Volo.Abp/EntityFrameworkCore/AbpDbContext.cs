// Stand-in for ABP's Volo.Abp.EntityFrameworkCore package, which is not served here.
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.EntityFrameworkCore;

/// <summary>
/// A DbContext that keeps ABP's tenant rule: an <see cref="IMultiTenant"/> entity is read only for
/// the current tenant while that filter is enabled, and one inserted without a tenant gets the
/// current tenant. Extra properties are stored as JSON.
/// </summary>
public abstract class AbpDbContext<TDbContext> : DbContext where TDbContext : DbContext
{
    private readonly ICurrentTenant _currentTenant;
    private readonly IDataFilter _dataFilter;

    protected AbpDbContext(DbContextOptions<TDbContext> options, ICurrentTenant currentTenant, IDataFilter dataFilter)
        : base(options)
    {
        _currentTenant = currentTenant;
        _dataFilter = dataFilter;
    }

    /// <summary>
    /// Read by the tenant query filter each time a query runs.
    /// </summary>
    protected Guid? CurrentTenantId => _currentTenant.Id;

    /// <summary>
    /// Read by the tenant query filter each time a query runs.
    /// </summary>
    protected bool IsMultiTenantFilterEnabled => _dataFilter.IsEnabled<IMultiTenant>();

    /// <inheritdoc />
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        foreach (var clrType in modelBuilder.Model.GetEntityTypes().Select(x => x.ClrType).ToList())
        {
            if (typeof(IMultiTenant).IsAssignableFrom(clrType))
            {
                typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureTenantFilter), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                    .MakeGenericMethod(clrType).Invoke(this, new object[] { modelBuilder });
            }
            if (clrType.GetProperty("ExtraProperties")?.PropertyType == typeof(Dictionary<string, object?>))
            {
                modelBuilder.Entity(clrType).Property<Dictionary<string, object?>>("ExtraProperties").HasConversion(
                    x => ToJson(x),
                    x => FromJson(x),
                    new ValueComparer<Dictionary<string, object?>>((a, b) => ToJson(a) == ToJson(b), x => ToJson(x).GetHashCode(), x => FromJson(ToJson(x))));
            }
        }
    }

    private static string ToJson(Dictionary<string, object?>? extraProperties)
    {
        return JsonSerializer.Serialize(extraProperties);
    }

    private static Dictionary<string, object?> FromJson(string json)
    {
        return JsonSerializer.Deserialize<Dictionary<string, object?>>(json)!;
    }

    private void ConfigureTenantFilter<TEntity>(ModelBuilder modelBuilder) where TEntity : class, IMultiTenant
    {
        modelBuilder.Entity<TEntity>().HasQueryFilter(e => !IsMultiTenantFilterEnabled || EF.Property<Guid?>(e, "TenantId") == CurrentTenantId);
    }

    /// <inheritdoc />
    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        foreach (var entry in ChangeTracker.Entries<IMultiTenant>().Where(x => x.State == EntityState.Added && x.Entity.TenantId == null))
        {
            entry.Property(nameof(IMultiTenant.TenantId)).CurrentValue = _currentTenant.Id;
        }
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }
}
