using Microsoft.Extensions.Configuration;
using StackExchange.Redis;
using Volo.Abp.DependencyInjection;

namespace QuaviNia.XTime.Caching.Extension;

/// <summary>
/// Redis over one connection to the server Redis:Configuration names, opened on first use.
/// </summary>
public class RedisDistributedExtension : IRedisDistributedExtension, ISingletonDependency
{
    private readonly Lazy<ConnectionMultiplexer> _connection;

    public RedisDistributedExtension(IConfiguration configuration)
    {
        var options = ConfigurationOptions.Parse(configuration["Redis:Configuration"]!);
        // Keeps retrying in the background when the server is not up yet, instead of failing for good.
        options.AbortOnConnectFail = false;
        _connection = new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(options));
    }

    /// <inheritdoc />
    public async Task StreamAddManyAsync(string key, List<NameValueEntry> entries)
    {
        await _connection.Value.GetDatabase().StreamAddAsync(key, entries.ToArray());
    }
}
