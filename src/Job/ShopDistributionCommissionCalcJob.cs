/*
 * Runs commission calculation for shop distribution over a rolling window. Tenant and site come
 * from a JSON "JobParam" entry in the job's data map. An empty parameter leaves a
 * default-constructed argument object. The tenant is switched, and the app service gets the window
 * from 7 days and 11 minutes ago until now, plus the site code. Failures are logged and swallowed
 * so the run ends normally.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Distribution.Dto;
using QuaviNia.XTime.Shop.Shop;

namespace QuaviNia.XTime.Shop.Tasks.Job
{
    /// <summary>
    /// 商品分销佣金计算
    /// </summary>
    [Remark(Description = "商城商品分销佣金计算")]
    [DisallowConcurrentExecution]
    public class ShopDistributionCommissionCalcJob : IJob
    {
        private readonly ILogger<ShopDistributionCommissionCalcJob> _logger;
        private readonly IShopDistributionAppService _shopDistributionAppService;
        private readonly IDataFilter _dataFilter;
        private readonly ICurrentTenant _currentTenant;

        public ShopDistributionCommissionCalcJob(ILogger<ShopDistributionCommissionCalcJob> logger
            , IShopDistributionAppService shopDistributionAppService, IDataFilter dataFilter, ICurrentTenant currentTenant)
        {
            _logger = logger;
            _shopDistributionAppService = shopDistributionAppService;
            _dataFilter = dataFilter;
            _currentTenant = currentTenant;
        }

        /// <inheritdoc />
        public async Task Execute(IJobExecutionContext context)
        {
            _logger.LogInformation($"----商城商品分销佣金计算开始----");

            try
            {
                // Default arguments are used when JobParam is empty.
                ShopDistributionCommissionCalcJobArgs args = new ShopDistributionCommissionCalcJobArgs();
                // The multi-tenant filter is off only inside this block, and the tenant change
                // below happens after the filter is restored.
                using (_dataFilter.Disable<IMultiTenant>())
                {
                    var jobParam = context.JobDetail.JobDataMap["JobParam"].ToString();
                    // Deserializes only a non-empty parameter, so an empty string never reaches
                    // the JSON parser.
                    if (!string.IsNullOrEmpty(jobParam))
                    {
                        args = JsonHelper.Deserialize<ShopDistributionCommissionCalcJobArgs>(jobParam)!;
                    }

                    _logger.LogInformation("ShopDistributionCommissionCalcJob,tenantId:{ArgsTenantId},siteCode:{SiteCode}", args.TenantId, args.SiteCode);
                }
                // Every query made by the app service afterwards is scoped to this tenant.
                _currentTenant.Change(args.TenantId);
                // The window reaches 11 minutes beyond seven days. For example, a run at time T
                // covers T minus 7 days 11 minutes through T.
                DateTime beginSearchTime = DateTime.Now.AddDays(-7).AddMinutes(-11);
                DateTime endSearchTime = DateTime.Now;

                await _shopDistributionAppService.CommissionCalcFunctionAsync(beginSearchTime, endSearchTime, args.SiteCode);
                _logger.LogInformation($"商城商品分销佣金计算成功");
            }
            catch (Exception ex)
            {
                // The end message below is logged even after a failure.
                _logger.LogError(ex, $"商城商品分销佣金计算出现异常");
            }

            _logger.LogInformation($"商城商品分销佣金计算结束");
            await Task.CompletedTask;
        }
    }
}
