/*
 * Checks ShopMarketingGroupBuyJob on campaigns in 拼团中 whose EndTime passed an hour ago. A campaign
 * with IsAssembleGroup set becomes 拼团成功. Its paid total order moves to 已出单, and the change is
 * carried down to the order and its line. An unassembled campaign stays 拼团中, and its order stays
 * 进行中. An unpaid order stays 进行中 even in an assembled campaign.
 */
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Tasks.Job;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopMarketingGroupBuyJobTests
{
    private readonly ShopTasksFixture _fixture;

    public ShopMarketingGroupBuyJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// An ended campaign with one total order in progress, holding one order of one line.
    /// </summary>
    private async Task<(MarketingGroupBuy, TotalOrders, Orders, OrderGoods)> InsertCampaignAsync(bool isAssembleGroup, ShopPaymentStatus paymentStatus)
    {
        // An EndTime an hour back makes the campaign ended when the job runs.
        var groupBuy = new MarketingGroupBuy { Id = Guid.NewGuid(), Status = ShopMarketingGroupBuyStatus.拼团中, EndTime = DateTime.Now.AddHours(-1), IsAssembleGroup = isAssembleGroup };
        var totalOrder = new TotalOrders { Id = Guid.NewGuid(), Status = OrderStatus.进行中 };
        var order = new Orders { Id = Guid.NewGuid(), TotalOrderId = totalOrder.Id, Status = OrderStatus.进行中 };
        var orderGoods = new OrderGoods { Id = Guid.NewGuid(), OrderId = order.Id, OrderStatus = OrderStatus.进行中 };
        // MarketingGroupBuyOrder ties the campaign to its total order and carries the payment
        // status the job checks.
        await _fixture.InsertAsync(groupBuy, totalOrder, order, orderGoods,
            new MarketingGroupBuyOrder { GroupBuyId = groupBuy.Id, TotalOrderId = totalOrder.Id, PaymentStatus = paymentStatus });
        return (groupBuy, totalOrder, order, orderGoods);
    }

    [Fact]
    public async Task AnAssembledGroupBuySucceedsAndItsPaidOrdersMoveOn()
    {
        var (groupBuy, totalOrder, order, orderGoods) = await InsertCampaignAsync(true, ShopPaymentStatus.客户已付款);

        await _fixture.RunJobAsync<ShopMarketingGroupBuyJob>();

        Assert.Equal(ShopMarketingGroupBuyStatus.拼团成功, (await _fixture.FindAsync<MarketingGroupBuy>(groupBuy.Id)).Status);
        Assert.Equal(OrderStatus.已出单, (await _fixture.FindAsync<TotalOrders>(totalOrder.Id)).Status);
        Assert.Equal(OrderStatus.已出单, (await _fixture.FindAsync<Orders>(order.Id)).Status);
        // The new status reaches all three levels: the total order, the order, and the order line.
        Assert.Equal(OrderStatus.已出单, (await _fixture.FindAsync<OrderGoods>(orderGoods.Id)).OrderStatus);
    }

    [Fact]
    public async Task AnUnassembledGroupBuyAndUnpaidOrdersStayInProgress()
    {
        var (unassembled, unassembledTotalOrder, _, _) = await InsertCampaignAsync(false, ShopPaymentStatus.客户已付款);
        // This campaign is assembled but unpaid; only its total order is checked.
        var (_, unpaidTotalOrder, _, _) = await InsertCampaignAsync(true, ShopPaymentStatus.客户未付款);

        await _fixture.RunJobAsync<ShopMarketingGroupBuyJob>();

        Assert.Equal(ShopMarketingGroupBuyStatus.拼团中, (await _fixture.FindAsync<MarketingGroupBuy>(unassembled.Id)).Status);
        Assert.Equal(OrderStatus.进行中, (await _fixture.FindAsync<TotalOrders>(unassembledTotalOrder.Id)).Status);
        Assert.Equal(OrderStatus.进行中, (await _fixture.FindAsync<TotalOrders>(unpaidTotalOrder.Id)).Status);
    }
}
