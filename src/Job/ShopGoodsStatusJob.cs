/*
 * Switches goods that were scheduled to open and whose opening time has passed over to on-sale,
 * under the tenant set in configuration. Matching goods need opening type and status both 定时上架 and
 * OpeningTime no later than now. Each one becomes 开售中 with opening type 立即上架 and is saved, then
 * its SKUs are set to 开售中 and saved as a batch. SKUs for all matched goods are loaded in one query
 * and split up in memory. An exception stops the remaining goods for this run and is logged.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Goods.Manager;

namespace QuaviNia.XTime.Shop.Tasks.Job;

/// <summary>
/// 电商商品状态变更任务
/// </summary>
[Remark(Description = "电商商品状态变更")]
[DisallowConcurrentExecution]
public class ShopGoodsStatusJob : IJob
{
    private readonly ILogger<ShopGoodsStatusJob> _logger;
    private readonly ICurrentTenant _currentTenant;
    private readonly IGoodsRepository _goodsRepository;
    private readonly GoodsManager _goodsManager;
    private readonly IGoodsSkuRepository _goodsSkuRepository;
    private readonly GoodsSKUManager _goodsSkuManager;
    /// <summary>
    /// Read and parsed once for each job instance. A malformed setting makes construction fail.
    /// </summary>
    private readonly Guid TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]);

    public ShopGoodsStatusJob(ILogger<ShopGoodsStatusJob> logger,
        ICurrentTenant currentTenant,
        IGoodsRepository goodsRepository,
        GoodsManager goodsManager,
        IGoodsSkuRepository goodsSkuRepository,
        GoodsSKUManager goodsSkuManager)
    {
        _logger = logger;
        _currentTenant = currentTenant;
        _goodsRepository = goodsRepository;
        _goodsManager = goodsManager;
        _goodsSkuRepository = goodsSkuRepository;
        _goodsSkuManager = goodsSkuManager;
    }

    /// <inheritdoc />
    public async Task Execute(IJobExecutionContext context)
    {
        // Exceptions are logged rather than rethrown, so the scheduler records a normal
        // completion.
        try
        {
            _logger.LogInformation($"-----电商商品状态变更处理开始！");
            await ShopGoodsStatus();
            _logger.LogInformation($"-----电商商品状态变更处理结束！");
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"-----电商商品状态变更处理异常！");
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// 电商商品状态变更任务
    /// </summary>
    /// <returns></returns>
    public async Task ShopGoodsStatus()
    {
        try
        {
            // Scopes the goods queries to the configured tenant.
            _currentTenant.Change(TenantId);
            // 获取商品状态为开售中，定时上架，商品间隔小于当前时间数据
            var shopGoodsTimingList = await _goodsRepository.GetListAsync(x =>
                x.OpeningTimeType == GoodsOpeningTimeType.定时上架 && x.OpeningTime <= DateTime.Now && x.Status == GoodsStatus.定时上架);

            if (shopGoodsTimingList.Any())
            {
                var goodsIds = shopGoodsTimingList.Select(x => x.Id).ToList();
                // 获取商品规格数据
                var shopGoodsSkuList =
                    await _goodsSkuRepository.GetListAsync(x => goodsIds.Contains(x.GoodsId));

                foreach (var item in shopGoodsTimingList)
                {
                    // 商品列表
                    await _goodsManager.UpdateStatusAsync(item, GoodsStatus.开售中);
                    // Changing the opening type as well keeps the good from being treated as
                    // scheduled again.
                    await _goodsManager.UpdateOpeningTimeTypeAsync(item, GoodsOpeningTimeType.立即上架);
                    await _goodsRepository.UpdateAsync(item);
                    _logger.LogInformation($"-----商品已到开售时间，修改商品状态，GoodsId：{item.Id}");
                    // 商品规格数据
                    var shopGoodsSku = shopGoodsSkuList.Where(x => x.GoodsId == item.Id);
                    if (shopGoodsSku.Any())
                    {
                        foreach (var goodsSku in shopGoodsSku)
                        {
                            await _goodsSkuManager.UpdateStatusAsync(goodsSku, GoodsStatus.开售中);
                        }
                    }
                    // Called even when the good has no SKUs, in which case it receives an empty
                    // sequence.
                    await _goodsSkuRepository.UpdateManyAsync(shopGoodsSku);
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e,$"-----电商商品状态变更处理异常！");
        }
    }
}
