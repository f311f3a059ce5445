/*
 * Pays distributors commission on a site's signed orders. It loads the orders signed in the window
 * that name a distributor, then those orders' lines, then the commissions those lines already
 * have, and inserts one commission for each line that still lacks one. The queries must run in
 * this order because each one filters by the ids the previous one returned.
 */
using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Distribution;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Shop.Dto;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Distribution services.
/// </summary>
public class ShopDistributionAppService : IShopDistributionAppService, ITransientDependency
{
    private readonly IOrdersRepository _ordersRepository;
    private readonly IOrderGoodsRepository _orderGoodsRepository;
    private readonly IDistributionCommissionRepository _distributionCommissionRepository;

    public ShopDistributionAppService(IOrdersRepository ordersRepository,
        IOrderGoodsRepository orderGoodsRepository,
        IDistributionCommissionRepository distributionCommissionRepository)
    {
        _ordersRepository = ordersRepository;
        _orderGoodsRepository = orderGoodsRepository;
        _distributionCommissionRepository = distributionCommissionRepository;
    }

    /// <summary>
    /// Each signed order of the site with a distributor earns the distributor Price × Count ×
    /// CommissionRate per line; a line that already has its commission is skipped, so
    /// overlapping windows pay nothing twice.
    /// </summary>
    public async Task<ShopDistributionCommissionCalcResultDto> CommissionCalcFunctionAsync(DateTime begin, DateTime end, string? siteCode)
    {
        var orders = await _ordersRepository.GetListAsync(x => x.Status == OrderStatus.已签收 && x.SignTime >= begin && x.SignTime <= end
            && x.SiteCode == siteCode && x.DistributorId != null);
        // Maps each order to its distributor so every line can find it; the query's DistributorId
        // != null condition means Value always has one.
        var distributorIds = orders.ToDictionary(x => x.Id, x => x.DistributorId!.Value);
        var orderIds = distributorIds.Keys.ToList();
        var orderGoods = await _orderGoodsRepository.GetListAsync(x => orderIds.Contains(x.OrderId));
        var orderGoodsIds = orderGoods.Select(x => x.Id).ToList();
        // Lines paid in an earlier run, kept as a set for the per-line check below.
        var paidOrderGoodsIds = (await _distributionCommissionRepository.GetListAsync(x => orderGoodsIds.Contains(x.OrderGoodsId)))
            .Select(x => x.OrderGoodsId).ToHashSet();

        // Example: a line with Price 100, Count 2 and CommissionRate 0.05 earns 100 × 2 × 0.05 =
        // 10.
        var commissions = orderGoods.Where(x => !paidOrderGoodsIds.Contains(x.Id)).Select(x => new DistributionCommission
        {
            OrderId = x.OrderId,
            OrderGoodsId = x.Id,
            DistributorId = distributorIds[x.OrderId],
            SiteCode = siteCode,
            Amount = x.Price * x.Count * x.CommissionRate
        }).ToList();
        await _distributionCommissionRepository.InsertManyAsync(commissions);

        // Reports only the commissions inserted in this call, so a rerun over an already-paid
        // window returns 0 and 0.
        return new ShopDistributionCommissionCalcResultDto
        {
            CommissionCount = commissions.Count,
            CommissionAmount = commissions.Sum(x => x.Amount)
        };
    }
}
