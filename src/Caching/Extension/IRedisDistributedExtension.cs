using StackExchange.Redis;

namespace QuaviNia.XTime.Caching.Extension;

/// <summary>
/// Redis operations beside the distributed cache.
/// </summary>
public interface IRedisDistributedExtension
{
    /// <summary>
    /// Adds one entry with the given fields to the stream <paramref name="key"/>.
    /// </summary>
    Task StreamAddManyAsync(string key, List<NameValueEntry> entries);
}
