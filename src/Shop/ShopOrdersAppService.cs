/*
 * Returns an order's items to stock. It loads the order's lines, then the SKUs they reference,
 * adds each SKU's total line quantity back, and saves all the SKUs in one call.
 */
using Volo.Abp.DependencyInjection;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Order;

namespace QuaviNia.XTime.Shop.Shop;

/// <summary>
/// Order services.
/// </summary>
public class ShopOrdersAppService : IShopOrdersAppService, ITransientDependency
{
    private readonly IOrderGoodsRepository _orderGoodsRepository;
    private readonly IGoodsSkuRepository _goodsSkuRepository;

    public ShopOrdersAppService(IOrderGoodsRepository orderGoodsRepository, IGoodsSkuRepository goodsSkuRepository)
    {
        _orderGoodsRepository = orderGoodsRepository;
        _goodsSkuRepository = goodsSkuRepository;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateShopGoodsStockFunctionAsync(Guid orderId)
    {
        var orderGoods = await _orderGoodsRepository.GetListAsync(x => x.OrderId == orderId);
        var skuIds = orderGoods.Select(x => x.SKUId).ToList();
        var goodsSkus = await _goodsSkuRepository.GetListAsync(x => skuIds.Contains(x.Id));
        foreach (var goodsSku in goodsSkus)
        {
            // Sums because several lines may share one SKU: lines of 2 and 3 for the same SKU add
            // 5.
            goodsSku.Stock += orderGoods.Where(x => x.SKUId == goodsSku.Id).Sum(x => x.Count);
        }
        await _goodsSkuRepository.UpdateManyAsync(goodsSkus);
        // False when no referenced SKU was found, including when the order has no lines.
        return goodsSkus.Count > 0;
    }
}
