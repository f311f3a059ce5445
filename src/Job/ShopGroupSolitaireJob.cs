/*
 * Counts newly linked group-solitaire (群接龙) orders and folds them into each campaign's purchase
 * feed, goods purchase counts and join count, as a Quartz job that the attribute keeps from
 * running two instances at once. Execute calls ShopGroupSolitaireOrder, which switches to one
 * configured tenant and loads every order link not yet marked synchronous. It then handles each
 * campaign in its own unit of work: it reads the paid orders and their goods, updates the campaign
 * and its goods, and marks only those paid links synchronous. Unpaid links keep their flag, so
 * later runs look at them again.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Quartz;
using QuaviNia.XTime.Common;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Marketing.Manager;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Enums;
using QuaviNia.XTime.Shop.Shop.Dto;
using QuaviNia.XTime.Shop.User;
using Microsoft.Extensions.Logging;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace QuaviNia.XTime.Shop.Tasks.Job;

/// <summary>
///  群接龙统计
/// </summary>
[Remark(Description = "群接龙统计")]
[DisallowConcurrentExecution]
public class ShopGroupSolitaireJob : IJob
{
    private readonly ILogger<ShopGroupSolitaireJob> _logger;
    private readonly ICurrentTenant _currentTenant;
    private readonly IOrdersRepository _ordersRepository;
    private readonly IOrderGoodsRepository _orderGoodsRepository;
    private readonly IGroupSolitaireOrderRepository _groupSolitaireOrderRepository;
    private readonly IGroupSolitaireGoodsRepository _groupSolitaireGoodsRepository;
    private readonly IGroupSolitaireRepository _groupSolitaireRepository;
    private readonly GroupSolitaireManager _groupSolitaireManager;
    private readonly IUsersRepository _usersRepository;
    private readonly GroupSolitaireGoodsManager _groupSolitaireGoodsManager;
    private readonly GroupSolitaireOrderManager _groupSolitaireOrderManager;
    private readonly UnitOfWorkManager _unitOfWorkManager;
    /// <summary>
    /// Read once per job instance; Guid.Parse throws if the DefaultData:TenantId setting is missing
    /// or not a GUID, so the job cannot be built without it.
    /// </summary>
    private readonly Guid TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]);

    public ShopGroupSolitaireJob(ILogger<ShopGroupSolitaireJob> logger,
        ICurrentTenant currentTenant,
        IOrdersRepository ordersRepository,
        IOrderGoodsRepository orderGoodsRepository,
        IGroupSolitaireOrderRepository groupSolitaireOrderRepository,
        IGroupSolitaireGoodsRepository groupSolitaireGoodsRepository,
        IGroupSolitaireRepository groupSolitaireRepository,
        GroupSolitaireManager groupSolitaireManager,
        IUsersRepository usersRepository,
        GroupSolitaireGoodsManager groupSolitaireGoodsManager,
        GroupSolitaireOrderManager groupSolitaireOrderManager,
        UnitOfWorkManager unitOfWorkManager)
    {
        _logger = logger;
        _currentTenant = currentTenant;
        _ordersRepository = ordersRepository;
        _orderGoodsRepository = orderGoodsRepository;
        _groupSolitaireOrderRepository = groupSolitaireOrderRepository;
        _groupSolitaireGoodsRepository = groupSolitaireGoodsRepository;
        _groupSolitaireRepository = groupSolitaireRepository;
        _groupSolitaireManager = groupSolitaireManager;
        _usersRepository = usersRepository;
        _groupSolitaireGoodsManager = groupSolitaireGoodsManager;
        _groupSolitaireOrderManager = groupSolitaireOrderManager;
        _unitOfWorkManager = unitOfWorkManager;
    }

    /// <summary>
    /// Quartz entry point; wraps the whole statistics pass so a failure is logged instead of thrown
    /// back to the scheduler.
    /// </summary>
    public async Task Execute(IJobExecutionContext context)
    {
        try
        {
            _logger.LogInformation("-----群接龙统计开始！");
            //群接龙统计
            await ShopGroupSolitaireOrder();

            _logger.LogInformation("-----群接龙统计结束！");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "-----群接龙统计错误！");
        }

        await Task.CompletedTask;
    }


    /// <summary>
    /// 群接龙统计
    /// </summary>
    /// <returns></returns>
    public async Task ShopGroupSolitaireOrder()
    {
        try
        {
            // Switches ABP's current tenant so that every repository query below is filtered to
            // the configured tenant's data.
            _currentTenant.Change(TenantId);

            // All unsynchronised link rows across all campaigns are loaded once here and reused
            // below to pick each campaign's order ids.
            var shopGroupSolitaireOrders =
                await _groupSolitaireOrderRepository.GetListAsync(x => x.IsSynchronous == false);

            if (shopGroupSolitaireOrders.Count > 0)
            {
                var groupSolitaireIds = shopGroupSolitaireOrders.Select(x => x.GroupSolitaireId).Distinct().ToList();

                if (groupSolitaireIds.Count > 0)
                {
                    foreach (var groupSolitaireId in groupSolitaireIds)
                    {
                        // One unit of work per campaign; an exception inside any campaign reaches
                        // the outer catch and ends the loop, so later campaigns wait for the next
                        // run, while campaigns already completed stay saved.
                        using var uow = _unitOfWorkManager.Begin();
                        var shopGroupSolitaire = (await _groupSolitaireRepository.GetListAsync(x => x.Id == groupSolitaireId)).FirstOrDefault();

                        // Skipping leaves the unit of work uncompleted and this campaign's links
                        // unmarked, so they are checked again on the next run.
                        if (shopGroupSolitaire == null) continue;


                        var shopGroupSolitaireGoods =
                            await _groupSolitaireGoodsRepository.GetListAsync(
                                x => x.GroupSolitaireId == groupSolitaireId);

                        // A campaign with no goods rows is skipped the same way, and its links
                        // stay unsynchronised.
                        if (shopGroupSolitaireGoods.Count == 0) continue;


                        var shopGroupSolitaireOrderIds = shopGroupSolitaireOrders.Where(x => x.GroupSolitaireId == groupSolitaireId).Select(x => x.OrderId).Distinct().ToList();

                        if (shopGroupSolitaireOrderIds.Count > 0)
                        {
                            // Only paid orders count; the newest-first order by PayDate lets the
                            // 20-entry cap below keep the latest buyers.
                            var shopOrders = (await _ordersRepository.GetListAsync(x =>
                                shopGroupSolitaireOrderIds.Contains(x.Id) && x.PaymentStatus == PaymentStatus.Paid)).OrderByDescending(x=>x.PayDate).ToList();

                            {
                                // With no paid orders the unit of work is never completed, so
                                // nothing is saved and every link for this campaign stays pending.
                                if (shopOrders.Count > 0)
                                {
                                    // The order's creator is treated as the buyer shown in the
                                    // feed.
                                    var userIds = shopOrders.Select(x => x.CreatorId).ToList();
                                    var userList = await _usersRepository.GetListAsync(x => userIds.Contains(x.Id));

                                    var shopGroupSolitaireGoodsConfigs = new List<ShopGroupSolitaireGoodsConfig>();
                                    var UpdateShopGroupSolitaireGoods = new List<GroupSolitaireGoods>();

                                    var shopOrderIds = shopOrders.Select(x => x.Id).ToList();
                                    var shopOrderGoods =
                                        await _orderGoodsRepository.GetListAsync(x => shopOrderIds.Contains(x.OrderId));

                                    // When the paid orders have no goods lines, the feed and
                                    // purchase counts are skipped, but the join count below is
                                    // still updated and the links are still marked.
                                    if (shopOrderGoods.Count > 0)
                                    {
                                        foreach (var shopOrder in shopOrders)
                                        {
                                            var orderGoods = shopOrderGoods.Where(x => x.OrderId == shopOrder.Id).ToList();
                                            if (orderGoods.Count > 0)
                                            {
                                                // Caps this batch at 20 feed entries; with orders
                                                // sorted newest first, 25 paid orders yield entries
                                                // for the 20 most recent ones that have goods.
                                                if (shopGroupSolitaireGoodsConfigs.Count < 20)
                                                {
                                                    // Each feed entry shows only the order's first goods
                                                    // line, so a multi-item order appears as one item.
                                                    var shopGroupSolitaireGoodsConfig = new ShopGroupSolitaireGoodsConfig
                                                    {
                                                        PayDate = shopOrder.PayDate,
                                                        GoodsId = orderGoods[0].GoodsId,
                                                        GoodsName = orderGoods[0].GoodsName,
                                                        Count = orderGoods[0].Count
                                                    };

                                                    var user = userList.Where(x => x.Id == shopOrder.CreatorId)
                                                        .FirstOrDefault();

                                                    // If the creator is not found, the entry keeps
                                                    // default user fields and no avatar.
                                                    if (user != null)
                                                    {
                                                        shopGroupSolitaireGoodsConfig.UserId = user.Id;
                                                        shopGroupSolitaireGoodsConfig.UserName = user.Name;
                                                        // The avatar is stored in the user's ExtraProperties
                                                        // under the key "Avatar" and is copied only when
                                                        // that key exists.
                                                        if (user.ExtraProperties.ContainsKey("Avatar"))
                                                            shopGroupSolitaireGoodsConfig.Avatar = user.ExtraProperties
                                                                .Single(s => s.Key == "Avatar")
                                                                .Value.ToString();
                                                    }
                                                    shopGroupSolitaireGoodsConfigs.Add(shopGroupSolitaireGoodsConfig);
                                                }

                                            }
                                        }

                                        // Purchase counts are grouped by SKU across all paid
                                        // orders of this campaign, not per order.
                                        var shopOrderGoodsSkuIds = shopOrderGoods.Select(x => x.SKUId).Distinct().ToList();
                                        foreach (var shopOrderGoodsSkuId in shopOrderGoodsSkuIds)
                                        {
                                            // Order SKUs with no matching campaign goods row are
                                            // ignored; if several rows share a SkuId, only the
                                            // first is updated.
                                            var shopGroupSolitaireGood = shopGroupSolitaireGoods.Where(x => x.SkuId == shopOrderGoodsSkuId)
                                                .FirstOrDefault();
                                            if (shopGroupSolitaireGood != null)
                                            {
                                                // Passes the summed quantity for the SKU: for
                                                // example, lines with Count 2 and 3 for the same SKU
                                                // pass 5.
                                                await _groupSolitaireGoodsManager.UpdatePurchaseCountAsync(
                                                    shopGroupSolitaireGood,
                                                    shopOrderGoods.Where(x => x.SKUId == shopOrderGoodsSkuId).Sum(x => x.Count));
                                                UpdateShopGroupSolitaireGoods.Add(shopGroupSolitaireGood);
                                            }
                                        }
                                    }

                                    if (shopGroupSolitaireGoodsConfigs.Count > 0)
                                    {
                                        // The new feed is merged with the one already stored on
                                        // the campaign as JSON.
                                        var orderGoodsJson = string.Empty;
                                        if (!string.IsNullOrEmpty(shopGroupSolitaire.OrderGoodsJson))
                                        {
                                            var oldOrderGoodsJson =
                                                JsonConvert
                                                    .DeserializeObject<List<ShopGroupSolitaireGoodsConfig>>(
                                                        shopGroupSolitaire.OrderGoodsJson);

                                            // A stored value that deserialises to null or an empty
                                            // list is replaced by this batch alone.
                                            if (oldOrderGoodsJson == null || oldOrderGoodsJson.Count == 0)
                                            {
                                                orderGoodsJson = JsonConvert.SerializeObject(shopGroupSolitaireGoodsConfigs);
                                            }
                                            else
                                            {
                                                oldOrderGoodsJson.AddRange(shopGroupSolitaireGoodsConfigs);
                                                // Keeps the 20 most recent entries overall: 15
                                                // stored plus 8 new gives 23, sorted by PayDate
                                                // descending, of which the 20 newest are kept.
                                                var newOrderGoodsJson = oldOrderGoodsJson.OrderByDescending(x => x.PayDate).Take(20);
                                                orderGoodsJson = JsonConvert.SerializeObject(newOrderGoodsJson);
                                            }

                                        }
                                        else
                                        {
                                            orderGoodsJson = JsonConvert.SerializeObject(shopGroupSolitaireGoodsConfigs);
                                        }

                                        await _groupSolitaireManager.UpdateOrderGoodsJsonAsync(shopGroupSolitaire, orderGoodsJson);
                                    }

                                    // Passes the number of paid orders in this batch; for example,
                                    // 3 paid and 2 unpaid links pass 3.
                                    await _groupSolitaireManager.UpdateJoinCountAsync(shopGroupSolitaire,
                                        shopOrders.Count);

                                    // The campaign, its goods and the marked orders are saved
                                    // together when the unit of work completes, so a failure
                                    // leaves all of them for the next run to count once.
                                    await _groupSolitaireRepository.UpdateAsync(shopGroupSolitaire);
                                    // Only goods rows whose purchase count was changed above are
                                    // written back.
                                    await _groupSolitaireGoodsRepository.UpdateManyAsync(UpdateShopGroupSolitaireGoods);

                                    // Re-queried with the paid order ids and this campaign, so
                                    // unpaid links keep IsSynchronous false and are not marked.
                                    var shopGroupSolitaireOrderSynchronous = await _groupSolitaireOrderRepository.GetListAsync(
                                        x => x.IsSynchronous == false && shopOrderIds.Contains(x.OrderId) && x.GroupSolitaireId == groupSolitaireId);

                                    if (shopGroupSolitaireOrderSynchronous.Count > 0)
                                    {
                                        foreach (var shopGroupSolitaireOrder in shopGroupSolitaireOrderSynchronous)
                                        {
                                            await _groupSolitaireOrderManager.UpdateIsSynchronousAsync(shopGroupSolitaireOrder, true);
                                        }

                                        await _groupSolitaireOrderRepository.UpdateManyAsync(
                                            shopGroupSolitaireOrderSynchronous);
                                    }
                                    // Commits the campaign, goods and link changes of this
                                    // campaign together.
                                    await uow.CompleteAsync();
                                }
                            }
                        }

                    }
                }
            }
        }
        catch (Exception e)
        {
            // Failures are logged here and not rethrown, so the catch in Execute does not see
            // errors raised during the statistics pass.
            _logger.LogError(e, "-----群接龙订单统计异常！");
        }
    }
}
