/*
 * Finalizes group-buy campaigns that are still 拼团中 after their end time, working under the
 * configured default tenant. Each expired campaign flagged IsAssembleGroup is set to 拼团成功, and
 * these campaigns are saved in one batch. Paid group-buy orders of those campaigns supply total
 * order ids. MarketingGroupBuy then moves the matching total orders, their shop orders and those
 * orders' goods lines to 已出单. Expired campaigns without the flag are left as they are, so the same
 * query matches them again on every run, and DisallowConcurrentExecution keeps Quartz from
 * overlapping two runs of this job.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Marketing.Manager;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Manager;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Data;

namespace QuaviNia.XTime.Shop.Tasks.Job
{
    /// <summary>
    /// 拼团活动自动成团任务
    /// </summary>
    [Remark(Description = "拼团活动自动成团")]
    [DisallowConcurrentExecution]
    public class ShopMarketingGroupBuyJob : IJob
    {
        private readonly ILogger<ShopMarketingGroupBuyJob> _logger;
        private readonly ICurrentTenant _currentTenant;
        private readonly IOrdersRepository _ordersRepository;
        private readonly IOrderGoodsRepository _orderGoodsRepository;
        private readonly TotalOrderManager _totalOrderManager;
        private readonly ITotalOrdersRepository _totalOrdersRepository;
        private readonly IMarketingGroupBuyRepository _marketingGroupBuyRepository;
        private readonly MarketingGroupBuyManager _marketingGroupBuyManager;
        private readonly IMarketingGroupBuyOrderRepository _marketingGroupBuyOrderRepository;
        /// <summary>
        /// Read from DefaultData:TenantId when the job instance is created; Guid.Parse throws if
        /// the setting is missing or is not a GUID, so the job cannot be built without it.
        /// </summary>
        private readonly Guid TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]);

        public ShopMarketingGroupBuyJob(ILogger<ShopMarketingGroupBuyJob> logger, ICurrentTenant currentTenant,
            IOrdersRepository ordersRepository,
            IOrderGoodsRepository orderGoodsRepository,
            TotalOrderManager totalOrderManager,
            ITotalOrdersRepository totalOrdersRepository,
            IMarketingGroupBuyRepository marketingGroupBuyRepository,
            MarketingGroupBuyManager marketingGroupBuyManager,
            IMarketingGroupBuyOrderRepository marketingGroupBuyOrderRepository)
        {
            _logger = logger;
            _currentTenant = currentTenant;
            _ordersRepository = ordersRepository;
            _orderGoodsRepository = orderGoodsRepository;
            _totalOrderManager = totalOrderManager;
            _totalOrdersRepository = totalOrdersRepository;
            _marketingGroupBuyRepository = marketingGroupBuyRepository;
            _marketingGroupBuyManager = marketingGroupBuyManager;
            _marketingGroupBuyOrderRepository = marketingGroupBuyOrderRepository;
        }

        /// <summary>
        /// Quartz entry point; AssembleGroup logs and swallows its own exceptions, so this catch
        /// mostly covers the start and end log calls.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                _logger.LogInformation("-----拼团活动自动成团开始！");
                await AssembleGroup();
                _logger.LogInformation("-----拼团活动自动成团结束！");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "-----拼团活动自动成团异常！");
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// 自动成团
        /// </summary>
        /// <returns></returns>
        public async Task AssembleGroup()
        {
            try
            {
                // Switches the ambient tenant before any repository call, so every query and
                // update below runs in the default tenant's scope.
                _currentTenant.Change(TenantId);
                // EndTime is compared with local server time; a campaign ending at 10:00 is picked
                // up by the first run at or after 10:00.
                var shopMarketingGroupBuyList = await _marketingGroupBuyRepository.GetListAsync(x => x.Status == ShopMarketingGroupBuyStatus.拼团中 && x.EndTime <= DateTime.Now);

                if (shopMarketingGroupBuyList.Any())
                {
                    var UpdateShopMarketingGroupBuy = new List<MarketingGroupBuy>();

                    foreach (var shopMarketingGroupBuy in shopMarketingGroupBuyList)
                    {
                        // Only campaigns whose flag is exactly true are promoted; any other value
                        // leaves the campaign 拼团中.
                        if (shopMarketingGroupBuy.IsAssembleGroup == true)
                        {
                            await _marketingGroupBuyManager.UpdateStatus(shopMarketingGroupBuy, ShopMarketingGroupBuyStatus.拼团成功);
                            UpdateShopMarketingGroupBuy.Add(shopMarketingGroupBuy);
                        }
                    }

                    // Runs even when no campaign was flagged, and then receives an empty list.
                    await _marketingGroupBuyRepository.UpdateManyAsync(UpdateShopMarketingGroupBuy);

                    if (UpdateShopMarketingGroupBuy.Any())
                    {
                        // Ids of the campaigns just promoted. For example, promoting campaigns A
                        // and B limits the lookup to group-buy orders whose GroupBuyId is A or B.
                        var shopMarketingGroupBuyIds = UpdateShopMarketingGroupBuy.Select(x => x.Id).ToList();
                        // Only entries with 客户已付款 contribute total order ids; unpaid entries in a
                        // successful group are not advanced.
                        var shopMarketingGroupBuyOrderList = await _marketingGroupBuyOrderRepository.GetListAsync(x => shopMarketingGroupBuyIds.Contains(x.GroupBuyId)
                        && x.PaymentStatus == ShopPaymentStatus.客户已付款);

                        if (shopMarketingGroupBuyOrderList.Any())
                        {
                            // Several group-buy orders can share a TotalOrderId; duplicates here
                            // do not repeat updates, because the Contains filters below match each
                            // row once.
                            var totalOrderIds = shopMarketingGroupBuyOrderList.Select(x => x.TotalOrderId).ToList();
                            await MarketingGroupBuy(totalOrderIds, OrderStatus.已出单);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "-----自动成团异常！");
            }
        }

        /// <summary>
        /// Advances an order tree level by level: total orders by id, then shop orders by
        /// TotalOrderId, then goods lines by shop order id, each changed through TotalOrderManager
        /// and saved in one batch. The first two levels only touch rows still 进行中, so a rerun with
        /// the same ids skips rows already moved. Errors are logged with the comma-joined ids and
        /// are not rethrown to AssembleGroup.
        /// </summary>
        private async Task MarketingGroupBuy(List<Guid> totalOrderIds, OrderStatus status)
        {
            try
            {
                var shopTotalOrderList = await _totalOrdersRepository.GetListAsync(x => totalOrderIds.Contains(x.Id) && x.Status == OrderStatus.进行中);

                if (shopTotalOrderList.Any())
                {
                    foreach (var item in shopTotalOrderList)
                    {
                        await _totalOrderManager.UpdateShopTotalOrderStatus(item, status);
                    }
                    await _totalOrdersRepository.UpdateManyAsync(shopTotalOrderList);
                }

                // Shop orders are found through the id list, not through the updated total orders,
                // so shop orders still 进行中 advance even if their total order was not 进行中.
                var shopOrderList = await _ordersRepository.GetListAsync(x => totalOrderIds.Contains(x.TotalOrderId) && x.Status == OrderStatus.进行中);
                if (shopOrderList.Any())
                {
                    foreach (var item in shopOrderList)
                    {
                        await _totalOrderManager.UpdateShopOrderStatus(item, status);
                    }

                    await _ordersRepository.UpdateManyAsync(shopOrderList);

                    var shopOrderIds = shopOrderList.Select(x => x.Id).ToList();
                    // Goods lines are not filtered by status; every line of an advanced shop order
                    // gets the new status.
                    var shopOrderGoodList = await _orderGoodsRepository.GetListAsync(x => shopOrderIds.Contains(x.OrderId));
                    if (shopOrderGoodList.Any())
                    {
                        foreach (var item in shopOrderGoodList)
                        {
                            await _totalOrderManager.UpdateShopOrderGoodsOrderStatus(item, status);
                        }
                        await _orderGoodsRepository.UpdateManyAsync(shopOrderGoodList);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"-----营销活动拼团处理异常，totalOrderIds：{totalOrderIds.JoinAsString(",")}");
            }
        }
    }
}
