using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz;
using Volo.Abp;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;

namespace QuaviNia.XTime.Shop.Tasks;

/// <summary>
/// Starts the tasks service: the application from <see cref="ShopTasksModule"/>, with each job named
/// under "Jobs" scheduled on its cron expression, until Ctrl+C.
/// </summary>
public static class Program
{
    /// <summary>
    /// Runs the service.
    /// </summary>
    public static async Task Main()
    {
        using var application = await CreateApplicationAsync();
        await application.InitializeAsync();
        await ScheduleJobsAsync(application.ServiceProvider.GetRequiredService<IScheduler>());

        var stopped = new TaskCompletionSource();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stopped.TrySetResult();
        };
        await stopped.Task;
        await application.ShutdownAsync();
    }

    /// <summary>
    /// The application from <see cref="ShopTasksModule"/>, with <see cref="ConfigHelper.Configuration"/>
    /// and console logging; not initialised yet.
    /// </summary>
    public static Task<IAbpApplicationWithInternalServiceProvider> CreateApplicationAsync()
    {
        return AbpApplicationFactory.CreateAsync<ShopTasksModule>(options =>
        {
            options.Services.ReplaceConfiguration(ConfigHelper.Configuration);
            options.Services.AddLogging(logging => logging.AddConsole().AddFilter("Microsoft.EntityFrameworkCore", LogLevel.Warning));
        });
    }

    /// <summary>
    /// Schedules each job under "Jobs" with its "Cron", its "JobParam" (empty when none is set)
    /// in the JobDataMap and its <see cref="RemarkAttribute"/> as the description.
    /// </summary>
    private static async Task ScheduleJobsAsync(IScheduler scheduler)
    {
        foreach (var jobSection in ConfigHelper.Configuration.GetSection("Jobs").GetChildren())
        {
            var jobType = typeof(Program).Assembly.GetType($"{typeof(Program).Namespace}.Job.{jobSection.Key}", throwOnError: true)!;
            var job = JobBuilder.Create(jobType)
                .WithIdentity(jobSection.Key)
                .WithDescription(jobType.GetCustomAttribute<RemarkAttribute>()?.Description)
                .UsingJobData("JobParam", jobSection["JobParam"] ?? string.Empty)
                .Build();
            await scheduler.ScheduleJob(job, TriggerBuilder.Create().WithCronSchedule(jobSection["Cron"]!).Build());
        }
    }
}
