using Newtonsoft.Json;

namespace QuaviNia.XTime.Helper;

/// <summary>
/// JSON conversions.
/// </summary>
public static class JsonHelper
{
    /// <summary>
    /// Reads a <typeparamref name="T"/> from JSON.
    /// </summary>
    public static T? Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}
