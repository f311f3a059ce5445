// Stand-in for ABP's Volo.Abp.Quartz package, which is not served here.
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Volo.Abp.Modularity;

namespace Volo.Abp.Quartz;

/// <summary>
/// Registers Quartz with its DI job factory, which creates each job run in its own DI scope, and
/// exposes <see cref="IScheduler"/>; starts it with the application and shuts it down with it.
/// </summary>
public class AbpQuartzModule : AbpModule
{
    /// <inheritdoc />
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddQuartz();
        context.Services.Configure<QuartzOptions>(options => options.JobFactory.CreateScope = true);
        context.Services.AddSingleton(serviceProvider => serviceProvider.GetRequiredService<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult());
    }

    /// <inheritdoc />
    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        await context.ServiceProvider.GetRequiredService<IScheduler>().Start();
    }

    /// <inheritdoc />
    public override async Task OnApplicationShutdownAsync(ApplicationShutdownContext context)
    {
        await context.ServiceProvider.GetRequiredService<IScheduler>().Shutdown(true);
    }
}
