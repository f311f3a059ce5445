using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Shop;

/// <summary>
/// The shop's application services; registers the HttpClient that LinkedMall is called with.
/// </summary>
public class ShopApplicationModule : AbpModule
{
    /// <inheritdoc />
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<HttpClient>();
    }
}
