using Microsoft.Extensions.Configuration;

namespace QuaviNia.XTime.Common.Helper;

/// <summary>
/// The application's configuration.
/// </summary>
public static class ConfigHelper
{
    /// <summary>
    /// appsettings.json beside the program, overridden by environment variables.
    /// </summary>
    public static IConfigurationRoot Configuration { get; } = new ConfigurationBuilder()
        .SetBasePath(AppContext.BaseDirectory)
        .AddJsonFile("appsettings.json", optional: true)
        .AddEnvironmentVariables()
        .Build();
}
