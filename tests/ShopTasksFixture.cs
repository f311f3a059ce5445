using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.EntityFrameworkCore;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

/// <summary>
/// The application as the start builds it, on a fresh SQLite file named by ConnectionStrings__Default.
/// </summary>
public class ShopTasksFixture : IAsyncLifetime
{
    private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"shop-tasks-{Guid.NewGuid():N}.db");

    public IAbpApplicationWithInternalServiceProvider Application { get; private set; } = null!;

    /// <summary>
    /// DefaultData:TenantId, the tenant the jobs work for.
    /// </summary>
    public Guid TenantId { get; private set; }

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("ConnectionStrings__Default", $"Data Source={_databasePath}");
        TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]!);
        Application = await Program.CreateApplicationAsync();
        await Application.InitializeAsync();
    }

    public async Task DisposeAsync()
    {
        await Application.ShutdownAsync();
        Application.Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(_databasePath);
    }

    /// <summary>
    /// Inserts the entities for <see cref="TenantId"/>, unless one names its own tenant.
    /// </summary>
    public async Task InsertAsync(params object[] entities)
    {
        using var scope = Application.ServiceProvider.CreateScope();
        using var tenant = scope.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(TenantId);
        var dbContext = scope.ServiceProvider.GetRequiredService<ShopDbContext>();
        dbContext.AddRange(entities);
        await dbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Runs the job as the scheduler does: created by Quartz's DI job factory, in a scope of its own.
    /// </summary>
    public async Task RunJobAsync<TJob>(string jobParam = "") where TJob : IJob
    {
        var scheduler = Application.ServiceProvider.GetRequiredService<IScheduler>();
        var jobFactory = Application.ServiceProvider.GetRequiredService<IJobFactory>();
        var bundle = new TriggerFiredBundle(JobBuilder.Create<TJob>().UsingJobData("JobParam", jobParam).Build(),
            (IOperableTrigger)TriggerBuilder.Create().StartNow().Build(), null, false, DateTimeOffset.UtcNow, null, null, null);
        var job = jobFactory.NewJob(bundle, scheduler);
        try
        {
            await job.Execute(new JobExecutionContextImpl(scheduler, bundle, job));
        }
        finally
        {
            jobFactory.ReturnJob(job);
        }
    }

    /// <summary>
    /// Reads back, whatever the tenant, the entities that match.
    /// </summary>
    public async Task<List<T>> ListAsync<T>(Expression<Func<T, bool>> predicate) where T : class
    {
        using var scope = Application.ServiceProvider.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<ShopDbContext>().Set<T>().IgnoreQueryFilters().Where(predicate).ToListAsync();
    }

    /// <summary>
    /// Reads back one entity, whatever the tenant.
    /// </summary>
    public async Task<T> FindAsync<T>(Guid id) where T : Entity<Guid>
    {
        return Assert.Single(await ListAsync<T>(x => x.Id == id));
    }
}

[CollectionDefinition(nameof(ShopTasksFixture))]
public class ShopTasksCollection : ICollectionFixture<ShopTasksFixture>
{
}
