/*
 * Sweeps after-sales orders of type 仅退款 or 退货退款 whose status is 卖家审核通过 or 买家已退货, under the tenant
 * set in configuration. An order is acted on only when its newest record has the same status as
 * the order and is more than ten days old. Orders in 卖家审核通过 go to 卖家已取消 with a close time, and any
 * linked-mall dispute is asked to cancel its refund. Orders in 买家已退货 go through 卖家已收货 to 已完成 with
 * a finish time. New records, the order and its goods row are then saved, and a completed order's
 * goods id is pushed to a Redis stream.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using StackExchange.Redis;
using System.Linq.Expressions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using QuaviNia.XTime.Caching.Extension;
using QuaviNia.XTime.Common.ComponentModel;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.LinkedMall;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Manager;
using QuaviNia.XTime.Shop.Shop;
using QuaviNia.XTime.Shop.Shop.Dto.LinkedMall;

namespace QuaviNia.XTime.Shop.Tasks.Job;

/// <summary>
/// 市售后订单状态
/// </summary>
[Remark(Description = "售后订单状态")]
[DisallowConcurrentExecution]
public class ShopAfterSalesOrderJob : IJob
{
    private readonly ILogger<ShopAfterSalesOrderJob> _logger;
    private readonly ICurrentTenant _currentTenant;
    private readonly IAfterSalesOrdersRepository _afterSalesOrdersRepository;
    private readonly IAfterSalesOrderRecordsRepository _afterSalesOrderRecordsRepository;
    private readonly AfterSalesOrdersManager _afterSalesOrdersManager;
    private readonly TotalOrderManager _totalOrderManager;
    private readonly IOrderGoodsRepository _orderGoodsRepository;
    private readonly IOrdersRepository _ordersRepository;
    private readonly ITotalOrdersRepository _totalOrdersRepository;
    private readonly UnitOfWorkManager _unitOfWorkManager;
    private readonly AfterSalesOrderRecordsManager _afterSalesOrderRecordsManager;
    private readonly IRedisDistributedExtension _distributedCacheExtension;
    /// <summary>
    /// Parsed once for each job instance from the "DefaultData:TenantId" setting. A malformed value
    /// makes Guid.Parse throw, so the job cannot be constructed.
    /// </summary>
    private readonly Guid TenantId = Guid.Parse(ConfigHelper.Configuration["DefaultData:TenantId"]);
    private readonly ILinkedMallSubOrderRepository _linkedMallSubOrderRepository;
    private readonly IShopLinkedMallAppService _shopLinkedMallAppService;
    private readonly ILinkedMallSubOrderAfterSaleRepository _linkedMallSubOrderAfterSaleRepository;
    /// <summary>
    /// All collaborators come in through dependency injection, and the constructor only stores
    /// them.
    /// </summary>
    public ShopAfterSalesOrderJob(ILogger<ShopAfterSalesOrderJob> logger
      , ICurrentTenant currentTenant
      , IAfterSalesOrdersRepository afterSalesOrdersRepository
      , IAfterSalesOrderRecordsRepository afterSalesOrderRecordsRepository
      , AfterSalesOrdersManager afterSalesOrdersManager
      , TotalOrderManager totalOrderManager
      , IOrderGoodsRepository orderGoodsRepository
      , IOrdersRepository ordersRepository
      , ITotalOrdersRepository totalOrdersRepository
      , UnitOfWorkManager unitOfWorkManager
      , AfterSalesOrderRecordsManager afterSalesOrderRecordsManager
      , IRedisDistributedExtension distributedCacheExtension
      , ILinkedMallSubOrderRepository linkedMallSubOrderRepository
      , IShopLinkedMallAppService shopLinkedMallAppService
      , ILinkedMallSubOrderAfterSaleRepository linkedMallSubOrderAfterSaleRepository)
    {
        _logger = logger;
        _currentTenant = currentTenant;
        _afterSalesOrdersRepository = afterSalesOrdersRepository;
        _afterSalesOrderRecordsRepository = afterSalesOrderRecordsRepository;
        _afterSalesOrdersManager = afterSalesOrdersManager;
        _totalOrderManager = totalOrderManager;
        _orderGoodsRepository = orderGoodsRepository;
        _ordersRepository = ordersRepository;
        _totalOrdersRepository = totalOrdersRepository;
        _unitOfWorkManager = unitOfWorkManager;
        _afterSalesOrderRecordsManager = afterSalesOrderRecordsManager;
        _distributedCacheExtension = distributedCacheExtension;
        _linkedMallSubOrderRepository = linkedMallSubOrderRepository;
        _shopLinkedMallAppService = shopLinkedMallAppService;
        _linkedMallSubOrderAfterSaleRepository = linkedMallSubOrderAfterSaleRepository;
    }

    /// <inheritdoc />
    public async Task Execute(IJobExecutionContext context)
    {
        // Exceptions are logged and swallowed, so Quartz sees every run as completed.
        try
        {
            _logger.LogInformation($"-----售后订单状态处理开始！");
            await AfterSalesOrder();
            _logger.LogInformation($"-----售后订单状态处理结束！");
        }
        catch (Exception e)
        {
            _logger.LogError(e,$"-----售后订单状态处理异常！");
        }
        // Awaiting a completed task does nothing and adds no delay.
        await Task.CompletedTask;
    }

    public async Task AfterSalesOrder()
    {
        try
        {
            // Switches the ambient tenant so the repository queries below are scoped to the
            // configured tenant.
            _currentTenant.Change(TenantId);
            // Loads every candidate order in one query. Orders of other types or other statuses
            // are never touched.
            var shopAfterSalesOrderList = await _afterSalesOrdersRepository
                .GetListAsync(x => (x.AfterSaleStatus == AfterSaleStatus.卖家审核通过 || x.AfterSaleStatus == AfterSaleStatus.买家已退货) &&
                (x.AfterSaleType == AfterSaleType.仅退款 || x.AfterSaleType == AfterSaleType.退货退款));
            if (shopAfterSalesOrderList.Any())
            {
                var shopAfterSalesOrderIds = shopAfterSalesOrderList.Select(x => x.Id).ToList();
                // Fetches the records for all candidate orders in one query, then picks each
                // order's records in memory rather than querying once per order.
                var shopAfterSalesOrderRecordList = await _afterSalesOrderRecordsRepository.GetListAsync(x => shopAfterSalesOrderIds.Contains(x.AfterSalesOrderId));
                //处理数据
                foreach (var item in shopAfterSalesOrderList)
                {
                    // The newest record by CreateTime marks when the order entered its current
                    // state. If that record's status differs from the order's, or the order has no
                    // records, the order is skipped.
                    var shopAfterSalesOrderRecord = shopAfterSalesOrderRecordList.Where(x => x.AfterSalesOrderId == item.Id).OrderByDescending(x => x.CreateTime).FirstOrDefault();
                    if (shopAfterSalesOrderRecord != null && item.AfterSaleStatus == shopAfterSalesOrderRecord.AfterSaleStatus)
                    {
                        // Uses local time. For example, a record that is 10 days and 1 hour old
                        // qualifies, while one that is 9 days and 23 hours old waits for a later
                        // run.
                        if (shopAfterSalesOrderRecord.CreateTime.AddDays(10) < DateTime.Now)//超时操作
                        {
                            //获取订单商品
                            var ordersGoods = (await _orderGoodsRepository.GetQueryableAsync()).FirstOrDefault(x => x.Id == item.ShopOrderGoodsId && x.OrderId == item.OrderId);
                            // If no goods row matches both the goods id and the order id, the
                            // order is skipped without changes and is checked again on the next
                            // run.
                            if (ordersGoods == null) continue;
                            // Gathers every record produced for this order so they can be inserted
                            // together after the status changes.
                            List<AfterSalesOrderRecords> newShopAfterSalesOrderRecordList = new List<AfterSalesOrderRecords>();
                            //售后订单中的售后状态处理
                                if (item.AfterSaleStatus == AfterSaleStatus.卖家审核通过)
                                {
                                    //售后订单操作
                                    var newShopAfterSalesOrderRecord = await _afterSalesOrdersManager.SystemUpdateAfterSaleStatus(item, AfterSaleStatus.卖家已取消, "超时未发货，系统自动取消", OperatorType.系统);
                                    // Records the system transition in the negotiation history,
                                    // passing a null argument and an empty text.
                                    await _afterSalesOrderRecordsManager.NegotiationHistory(item, newShopAfterSalesOrderRecord, null!, string.Empty, OperatorType.系统);
                                    newShopAfterSalesOrderRecordList.Add(newShopAfterSalesOrderRecord);
                                    // Stamps the close time only on this cancel path. The
                                    // completion path stamps a finish time instead.
                                    await _afterSalesOrdersManager.UpdateAfterSaleOrderCloseTime(item, DateTime.Now);
                                    _logger.LogInformation($"-----售后，买家超时未发货，系统自动取消，AfterSaleOrderId：{item.Id}");

                                    // A row here links the after-sales order to a linked-mall
                                    // distribution dispute. Without one, no external call is made.
                                    var shopLinkedMallSubOrderAfterSale = (await _linkedMallSubOrderAfterSaleRepository.GetQueryableAsync()).FirstOrDefault(x=>x.AfterSaleOrderId==item.Id);
                                    if (shopLinkedMallSubOrderAfterSale!=null)
                                    {
                                        //取消退款申请
                                        string result = await _shopLinkedMallAppService.CancelRefund4DistributionAsync(new CancelRefund4DistributionRequestDto()
                                        {
                                            MainDistributionOrderId = shopLinkedMallSubOrderAfterSale.MainDistributionOrderId,
                                            SubDistributionOrderId = shopLinkedMallSubOrderAfterSale.SubDistributionOrderId,
                                            DisputeId = shopLinkedMallSubOrderAfterSale.DisputeId
                                        });

                                        // An empty response is logged as an error, but the local
                                        // cancellation already made above still stands.
                                        if (string.IsNullOrEmpty(result))
                                        {
                                            _logger.LogError($"-----售后，取消分销采购订单退款申请异常：MainDistributionOrderId：{shopLinkedMallSubOrderAfterSale.MainDistributionOrderId}，SubDistributionOrderId：{shopLinkedMallSubOrderAfterSale.SubDistributionOrderId}，异常信息：{result}！");
                                        }
                                        // Logged whether or not the external call returned a
                                        // result.
                                        _logger.LogInformation($"-----售后，企业购商品售后，取消分销采购订单退款申请，AfterSaleOrderId：{item.Id}");
                                    }
                                }
                                else
                                {
                                    //售后订单操作
                                    var newShopAfterSalesOrderRecordUserReceivedGoods = await _afterSalesOrdersManager.SystemUpdateAfterSaleStatus(item, AfterSaleStatus.卖家已收货, "超时未收货，系统自动收货", OperatorType.系统);
                                    // First of two consecutive transitions: the order is marked
                                    // received before it is marked complete.
                                    await _afterSalesOrderRecordsManager.NegotiationHistory(item, newShopAfterSalesOrderRecordUserReceivedGoods, null!, string.Empty, OperatorType.系统);
                                    newShopAfterSalesOrderRecordList.Add(newShopAfterSalesOrderRecordUserReceivedGoods);

                                    //售后订单操作
                                    var newShopAfterSalesOrderRecordCompleted = await _afterSalesOrdersManager.SystemUpdateAfterSaleStatus(item, AfterSaleStatus.已完成, "售后完成", OperatorType.系统);
                                    await _afterSalesOrderRecordsManager.NegotiationHistory(item, newShopAfterSalesOrderRecordCompleted, null!, string.Empty, OperatorType.系统);
                                    newShopAfterSalesOrderRecordList.Add(newShopAfterSalesOrderRecordCompleted);
                                    // Stamps the finish time after both transitions have been
                                    // recorded.
                                    await _afterSalesOrdersManager.UpdateAfterSaleOrderFinishTime(item, DateTime.Now);
                                }
                            
                            //插入售后订单操作记录
                            await _afterSalesOrderRecordsRepository.InsertManyAsync(newShopAfterSalesOrderRecordList, false);
                            //取消或关闭售后订单
                            await _afterSalesOrdersRepository.UpdateAsync(item, false);
                            //更新订单商品售后状态
                            if (item.AfterSaleStatus == AfterSaleStatus.已完成)
                            {
                                // Adds a single entry named ShopOrderGoodsId under the key
                                // "ShopOrderGoodsStreamKey", holding the goods row id as text.
                                await _distributedCacheExtension.StreamAddManyAsync("ShopOrderGoodsStreamKey", new List<NameValueEntry>()
                                {
                                   new NameValueEntry(name:"ShopOrderGoodsId",value:item.ShopOrderGoodsId.ToString())
                                });
                            }
                            // Copies the order's final after-sale status onto the goods row for
                            // both the cancel path and the complete path.
                            await _totalOrderManager.UpdateShopOrderGoodsAfterSaleStatus(ordersGoods, item.AfterSaleStatus);
                            await _orderGoodsRepository.UpdateAsync(ordersGoods, false);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any exception ends the whole sweep for this run, so orders after the failing one
            // wait for the next run.
            _logger.LogError(e,$"-----售后订单状态处理异常！");
        }
    }
}
