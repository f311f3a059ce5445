/*
 * Checks ShopOrdersJob. An unpaid total order past its CloseTime is closed as 已关闭 at every level.
 * Its SKU stock gets the line's count back, and its group-buy coupon is released if still valid.
 * The coupon is found through OrderGroupon, where GrouponId equals the coupon's CouponsId. A
 * coupon that has already expired stays used. Completed orders, finished a minute ago, become 已签收
 * with a SignTime at both order levels and on their lines.
 */
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Tasks.Job;
using QuaviNia.XTime.Shop.User;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopOrdersJobTests
{
    private readonly ShopTasksFixture _fixture;

    public ShopOrdersJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// An unpaid total order past its close time, bought with a group-buy coupon that ends at
    /// <paramref name="couponEnd"/>; one order of two of an SKU with 5 in stock.
    /// </summary>
    private async Task<(TotalOrders, Orders, OrderGoods, GoodsSku, UserCoupons)> InsertUnpaidOrderAsync(DateTime couponEnd)
    {
        // CloseTime a minute back makes the total order overdue. CreatorId is the user who owns
        // the coupon.
        var totalOrder = new TotalOrders { Id = Guid.NewGuid(), Status = OrderStatus.待支付, CloseTime = DateTime.Now.AddMinutes(-1), CreatorId = Guid.NewGuid() };
        var order = new Orders { Id = Guid.NewGuid(), TotalOrderId = totalOrder.Id, Status = OrderStatus.待支付 };
        var goodsSku = new GoodsSku { Id = Guid.NewGuid(), Stock = 5 };
        var orderGoods = new OrderGoods { Id = Guid.NewGuid(), OrderId = order.Id, SKUId = goodsSku.Id, Count = 2 };
        // The coupon starts used. Its ValidityEndTime decides whether closing the order gives it
        // back.
        var coupon = new UserCoupons
        {
            Id = Guid.NewGuid(), UserId = totalOrder.CreatorId, CouponsId = Guid.NewGuid(), IsUsed = true,
            ValidityStartTime = DateTime.Now.AddDays(-10), ValidityEndTime = couponEnd
        };
        // OrderGroupon links the total order to the coupon through its CouponsId.
        await _fixture.InsertAsync(totalOrder, order, goodsSku, orderGoods, coupon, new OrderGroupon { TotalOrderId = totalOrder.Id, GrouponId = coupon.CouponsId });
        return (totalOrder, order, orderGoods, goodsSku, coupon);
    }

    [Fact]
    public async Task UnpaidOrdersAreClosedAndCompletedOrdersSigned()
    {
        var (totalOrder, order, orderGoods, goodsSku, coupon) = await InsertUnpaidOrderAsync(DateTime.Now.AddDays(10));
        // A completed total order, finished a minute ago, with one order and one line to be
        // signed.
        var completedTotalOrder = new TotalOrders { Id = Guid.NewGuid(), Status = OrderStatus.已完成, FinishTime = DateTime.Now.AddMinutes(-1) };
        var completedOrder = new Orders { Id = Guid.NewGuid(), TotalOrderId = completedTotalOrder.Id, Status = OrderStatus.已完成 };
        var completedOrderGoods = new OrderGoods { Id = Guid.NewGuid(), OrderId = completedOrder.Id, OrderStatus = OrderStatus.已完成 };
        await _fixture.InsertAsync(completedTotalOrder, completedOrder, completedOrderGoods);

        await _fixture.RunJobAsync<ShopOrdersJob>();

        Assert.Equal(OrderStatus.已关闭, (await _fixture.FindAsync<TotalOrders>(totalOrder.Id)).Status);
        Assert.Equal(OrderStatus.已关闭, (await _fixture.FindAsync<Orders>(order.Id)).Status);
        Assert.Equal(OrderStatus.已关闭, (await _fixture.FindAsync<OrderGoods>(orderGoods.Id)).OrderStatus);
        // The two units on the closed line go back to stock: 5 + 2 = 7.
        Assert.Equal(7, (await _fixture.FindAsync<GoodsSku>(goodsSku.Id)).Stock);
        Assert.False((await _fixture.FindAsync<UserCoupons>(coupon.Id)).IsUsed);

        var signedTotalOrder = await _fixture.FindAsync<TotalOrders>(completedTotalOrder.Id);
        var signedOrder = await _fixture.FindAsync<Orders>(completedOrder.Id);
        Assert.Equal((OrderStatus.已签收, OrderStatus.已签收), (signedTotalOrder.Status, signedOrder.Status));
        Assert.NotNull(signedTotalOrder.SignTime);
        Assert.NotNull(signedOrder.SignTime);
        Assert.Equal(OrderStatus.已签收, (await _fixture.FindAsync<OrderGoods>(completedOrderGoods.Id)).OrderStatus);
    }

    [Fact]
    public async Task AnExpiredGroupBuyCouponIsNotGivenBack()
    {
        // The coupon ended five minutes ago, so the order still closes but the coupon stays used.
        var (totalOrder, _, _, _, coupon) = await InsertUnpaidOrderAsync(DateTime.Now.AddMinutes(-5));

        await _fixture.RunJobAsync<ShopOrdersJob>();

        Assert.Equal(OrderStatus.已关闭, (await _fixture.FindAsync<TotalOrders>(totalOrder.Id)).Status);
        Assert.True((await _fixture.FindAsync<UserCoupons>(coupon.Id)).IsUsed);
    }
}
