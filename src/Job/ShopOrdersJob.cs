/*
 * Runs two timed order-status sweeps for the configured default tenant. CloseShopTotalOrders finds
 * total orders still 待支付 past their CloseTime and closes them one unit of work at a time. For each
 * one it calls the stock method for every shop order, closes the orders and their goods lines, and
 * for a total order with a groupon record marks the creator's matching used coupon as unused.
 * CompletedShopTotalOrders finds 已完成 total orders whose FinishTime has passed. It moves them,
 * their 已完成 shop orders and those orders' goods lines to 已签收, stamping the current time as sign
 * time.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Manager;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Data;
using QuaviNia.XTime.Shop.Shop;
using QuaviNia.XTime.Shop.User.Manager;
using QuaviNia.XTime.Shop.User;
using Volo.Abp.Uow;

namespace QuaviNia.XTime.Shop.Tasks.Job
{
    /// <summary>
    /// 商品订单状态
    /// </summary>
    [Remark(Description = "商品订单状态")]
    [DisallowConcurrentExecution]
    public class ShopOrdersJob : IJob
    {
        private readonly ILogger<ShopOrdersJob> _logger;
        private readonly ICurrentTenant _currentTenant;
        private readonly IOrdersRepository _ordersRepository;
        private readonly IOrderGoodsRepository _orderGoodsRepository;
        private readonly TotalOrderManager _totalOrderManager;
        private readonly ITotalOrdersRepository _totalOrdersRepository;
        private readonly IShopOrdersAppService _shopOrdersAppService;
        private readonly IOrderGrouponRepository _orderGrouponRepository;
        private readonly IUserCouponsRepository _userCouponsRepository;
        private readonly UserCouponsManager _userCouponsManager;
        private readonly IShopLinkedMallAppService _shopLinkedMallAppService;
        private readonly UnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Parsed when the job instance is created; a missing or malformed DefaultData:TenantId
        /// makes Guid.Parse throw, so the job cannot be built.
        /// </summary>
        private readonly Guid TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]);

        public ShopOrdersJob(ILogger<ShopOrdersJob> logger, ICurrentTenant currentTenant,
            IOrdersRepository ordersRepository,
            IOrderGoodsRepository orderGoodsRepository,
            TotalOrderManager totalOrderManager,
            ITotalOrdersRepository totalOrdersRepository,
            IShopOrdersAppService shopOrdersAppService,
            IOrderGrouponRepository orderGrouponRepository,
            IUserCouponsRepository userCouponsRepository,
            UserCouponsManager userCouponsManager,
            IShopLinkedMallAppService shopLinkedMallAppService,
            UnitOfWorkManager unitOfWorkManager)
        {
            _logger = logger;
            _currentTenant = currentTenant;
            _ordersRepository = ordersRepository;
            _orderGoodsRepository = orderGoodsRepository;
            _totalOrderManager = totalOrderManager;
            _totalOrdersRepository = totalOrdersRepository;
            _shopOrdersAppService = shopOrdersAppService;
            _orderGrouponRepository = orderGrouponRepository;
            _userCouponsRepository = userCouponsRepository;
            _userCouponsManager = userCouponsManager;
            _shopLinkedMallAppService = shopLinkedMallAppService;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Closing runs before completion; both methods catch and log their own exceptions, so a
        /// failed close sweep does not stop the completion sweep.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                _logger.LogInformation("-----合单状态处理开始！");
                await CloseShopTotalOrders();
                await CompletedShopTotalOrders();
                _logger.LogInformation("-----合单状态处理结束！");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "-----合单状态处理错误！");
            }
            await Task.CompletedTask;
        }

        public async Task CloseShopTotalOrders()
        {
            try
            {
                // Sets the ambient tenant before the first query so all repository work below runs
                // in the default tenant's scope.
                _currentTenant.Change(TenantId);

                // Strict comparison with local server time: a total order whose CloseTime is 10:00
                // is closed by the first run after 10:00.
                var totalOrderList = await _totalOrdersRepository.GetListAsync(x => x.Status == OrderStatus.待支付 && x.CloseTime < DateTime.Now);

                if (totalOrderList.Count > 0)
                {
                    var totalOrderIds = totalOrderList.Select(x => x.Id).ToList();

                    // Groupon records for all expired total orders are loaded in one query and
                    // matched in memory inside the loop, instead of one query per total order.
                    var totalOrderGrouponList = await _orderGrouponRepository.GetListAsync(x => totalOrderIds.Contains(x.TotalOrderId));

                    foreach (var totalOrder in totalOrderList)
                    {
                        // Declared inside the loop, so each total order gets its own unit of work,
                        // disposed at the end of that iteration.
                        using var uow = _unitOfWorkManager.Begin();
                        //修改状态
                        await _totalOrderManager.UpdateShopTotalOrderStatus(totalOrder, OrderStatus.已关闭);
                        // Each total order is saved with its orders, stock and coupon when its unit
                        // of work completes, so an exception later in the loop leaves the earlier
                        // total orders closed and this one and the rest pending for the next run.
                        await _totalOrdersRepository.UpdateAsync(totalOrder);

                        //修改订单状态
                        var orders = await _ordersRepository.GetListAsync(x => x.TotalOrderId == totalOrder.Id);
                        // Shop orders are fetched without a status filter, so every shop order
                        // under the total order is closed, whatever its current status.
                        if (orders.Count > 0)
                        {
                            foreach (var order in orders)
                            {
                                //还原库存
                                await _shopOrdersAppService.UpdateShopGoodsStockFunctionAsync(order.Id);

                                await _totalOrderManager.UpdateShopOrderStatus(order, OrderStatus.已关闭);
                            }
                            await _ordersRepository.UpdateManyAsync(orders);

                            var orderIds = orders.Select(x => x.Id).ToList();
                            //修改商品状态
                            var orderGoods = await _orderGoodsRepository.GetListAsync(x => orderIds.Contains(x.OrderId));
                            if (orderGoods.Count > 0)
                            {
                                foreach (var item in orderGoods)
                                {
                                    await _totalOrderManager.UpdateShopOrderGoodsOrderStatus(item, OrderStatus.已关闭);
                                }
                                await _orderGoodsRepository.UpdateManyAsync(orderGoods);
                            }
                        }

                        //团购订单返还团购优惠券
                        OrderGroupon orderGroupon = totalOrderGrouponList.Where(x => x.TotalOrderId == totalOrder.Id).FirstOrDefault();
                        if (orderGroupon != null)
                        {
                            // A coupon qualifies only if it belongs to the total order's creator,
                            // its CouponsId equals the groupon's GrouponId, it is marked used and
                            // its validity window contains now; an already expired coupon stays
                            // used. Only the first match is reset.
                            UserCoupons? userCoupons = (await _userCouponsRepository.GetListAsync(x => x.ValidityStartTime <= DateTime.Now &&
                                x.ValidityEndTime >= DateTime.Now && x.UserId == totalOrder.CreatorId && x.IsUsed == true &&
                                x.CouponsId == orderGroupon.GrouponId)).FirstOrDefault();

                            if (userCoupons != null)
                            {
                                await _userCouponsManager.UpdateIsUsedAsync(userCoupons, isUsed: false);
                                await _userCouponsRepository.UpdateAsync(userCoupons);
                            }
                        }
                        // Commits this total order's changes before the loop moves to the next
                        // one.
                        await uow.CompleteAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "-----合单状态处理异常！");
            }
        }

        public async Task CompletedShopTotalOrders()
        {
            try
            {
                _currentTenant.Change(TenantId);
                // FinishTime != DateTime.MinValue excludes rows whose FinishTime was never set;
                // MinValue is earlier than any current time, so without this check such rows would
                // match.
                var totalOrderList = await _totalOrdersRepository.GetListAsync(x => x.Status == OrderStatus.已完成 && x.FinishTime < DateTime.Now && x.FinishTime != DateTime.MinValue);

                if (totalOrderList.Count > 0)
                {
                    foreach (var totalOrder in totalOrderList)
                    {
                        // One unit of work per total order, as in the close sweep.
                        using var uow = _unitOfWorkManager.Begin();
                        await _totalOrderManager.UpdateShopTotalOrderStatus(totalOrder, OrderStatus.已签收);
                        // Status and sign time use separate DateTime.Now reads, so sign times of a
                        // total order and its shop orders can differ by the time between calls.
                        await _totalOrderManager.UpdateShopTotalOrderSignTime(totalOrder, DateTime.Now);
                        await _totalOrdersRepository.UpdateAsync(totalOrder);

                        //完成订单
                        var orders = await _ordersRepository.GetListAsync(x => x.TotalOrderId == totalOrder.Id && x.Status == OrderStatus.已完成);
                        if (orders.Any())
                        {
                            foreach (var order in orders)
                            {
                                await _totalOrderManager.UpdateShopOrderStatus(order, OrderStatus.已签收);
                                await _totalOrderManager.UpdateShopOrderSignTime(order, DateTime.Now);
                            }
                            await _ordersRepository.UpdateManyAsync(orders);
                            var orderIds = orders.Select(x => x.Id).ToList();
                            //完成商品
                            var orderGoods = await _orderGoodsRepository.GetListAsync(x => orderIds.Contains(x.OrderId));
                            if (orderGoods.Count > 0)
                            {
                                foreach (var item in orderGoods)
                                {
                                    await _totalOrderManager.UpdateShopOrderGoodsOrderStatus(item, OrderStatus.已签收);
                                }
                                await _orderGoodsRepository.UpdateManyAsync(orderGoods);
                            }
                        }
                        // Commits the total order, its signed shop orders and their goods lines
                        // together for this iteration.
                        await uow.CompleteAsync();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "-----合单自动完成异常！");
            }
        }
    }
}
