/*
 * Posts the withdrawal request as JSON to the configured LinkedMall endpoint and returns the
 * response body, or an empty string when the call fails.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Shop.Dto.LinkedMall;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Calls LinkedMall over HTTP at the endpoint LinkedMall:Endpoint names.
/// </summary>
public class ShopLinkedMallAppService : IShopLinkedMallAppService, ITransientDependency
{
    private readonly HttpClient _httpClient;
    private readonly IConfiguration _configuration;

    public ShopLinkedMallAppService(HttpClient httpClient, IConfiguration configuration)
    {
        _httpClient = httpClient;
        _configuration = configuration;
    }

    /// <inheritdoc />
    public async Task<string> CancelRefund4DistributionAsync(CancelRefund4DistributionRequestDto input)
    {
        try
        {
            // The input becomes the JSON body, and the route is appended to the
            // LinkedMall:Endpoint setting.
            var response = await _httpClient.PostAsJsonAsync($"{_configuration["LinkedMall:Endpoint"]}/cancelRefund4Distribution", input);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            // Network failures and timeouts surface as these two exceptions; any other exception
            // still propagates.
            return string.Empty;
        }
    }
}
