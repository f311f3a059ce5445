/*
 * Checks ShopAfterSalesOrderJob against the shared fixture database. Each case gets its own order
 * line, a 退货退款 case and one record whose CreateTime sets how long the case has been idle. The job
 * then runs once through the fixture, and rows are read back by id whatever their tenant. An idle
 * 卖家审核通过 case is closed as 卖家已取消, even when LinkedMall cannot be reached. An idle 买家已退货 case is
 * taken through 卖家已收货 to 已完成, and its order line is pushed to a Redis stream. Recent cases, and
 * cases whose newest record disagrees with them, are left alone.
 */
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.LinkedMall;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Shop;
using QuaviNia.XTime.Shop.Shop.Dto.LinkedMall;
using QuaviNia.XTime.Shop.Tasks.Job;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopAfterSalesOrderJobTests
{
    /// <summary>
    /// One fixture serves the whole collection, so rows from other tests stay in the database;
    /// every test seeds fresh Guids and checks only its own ids.
    /// </summary>
    private readonly ShopTasksFixture _fixture;

    public ShopAfterSalesOrderJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// A case on a new order line whose newest record, <paramref name="idleDays"/> old, shows
    /// <paramref name="recordStatus"/> (the case's own status unless given).
    /// </summary>
    private async Task<AfterSalesOrders> InsertCaseAsync(AfterSaleStatus status, int idleDays, AfterSaleStatus? recordStatus = null)
    {
        // A new OrderId per call keeps each case on an order line that no other case shares.
        var orderGoods = new OrderGoods { Id = Guid.NewGuid(), OrderId = Guid.NewGuid(), Count = 1 };
        var afterSalesOrder = new AfterSalesOrders
        {
            Id = Guid.NewGuid(), AfterSaleStatus = status, AfterSaleType = AfterSaleType.退货退款,
            OrderId = orderGoods.OrderId, ShopOrderGoodsId = orderGoods.Id
        };
        // The single record is also the newest one. Its CreateTime puts it idleDays back, so 11
        // means eleven days ago. recordStatus lets it disagree with the case.
        await _fixture.InsertAsync(orderGoods, afterSalesOrder, new AfterSalesOrderRecords
        {
            AfterSalesOrderId = afterSalesOrder.Id, AfterSaleStatus = recordStatus ?? status, CreateTime = DateTime.Now.AddDays(-idleDays)
        });
        return afterSalesOrder;
    }

    [Fact]
    public async Task IdleCasesAreCancelledOrReceivedAndCompleted()
    {
        // 11 and 9 days sit on either side of the ten-day limit named by the second test.
        var approved = await InsertCaseAsync(AfterSaleStatus.卖家审核通过, 11);
        // Links the approved case to a LinkedMall sub-order; here the configured endpoint is left
        // in place.
        await _fixture.InsertAsync(new LinkedMallSubOrderAfterSale { AfterSaleOrderId = approved.Id, MainDistributionOrderId = "M1", SubDistributionOrderId = "S1", DisputeId = "D1" });
        var returned = await InsertCaseAsync(AfterSaleStatus.买家已退货, 11);

        await _fixture.RunJobAsync<ShopAfterSalesOrderJob>();

        var cancelled = await _fixture.FindAsync<AfterSalesOrders>(approved.Id);
        Assert.Equal(AfterSaleStatus.卖家已取消, cancelled.AfterSaleStatus);
        Assert.NotNull(cancelled.CloseTime);
        Assert.Equal(AfterSaleStatus.卖家已取消, (await _fixture.FindAsync<OrderGoods>(approved.ShopOrderGoodsId)).AfterSaleStatus);

        var completed = await _fixture.FindAsync<AfterSalesOrders>(returned.Id);
        Assert.Equal(AfterSaleStatus.已完成, completed.AfterSaleStatus);
        Assert.NotNull(completed.FinishTime);
        Assert.Equal(AfterSaleStatus.已完成, (await _fixture.FindAsync<OrderGoods>(returned.ShopOrderGoodsId)).AfterSaleStatus);
        // Order() sorts by enum value, so the check does not depend on storage order. The three
        // records are the seeded one plus the two the job adds.
        Assert.Equal(new[] { AfterSaleStatus.买家已退货, AfterSaleStatus.卖家已收货, AfterSaleStatus.已完成 },
            (await _fixture.ListAsync<AfterSalesOrderRecords>(x => x.AfterSalesOrderId == returned.Id)).Select(x => x.AfterSaleStatus).Order());
        // Two negotiation rows match the two steps the job moves the returned case through.
        Assert.Equal(2, (await _fixture.ListAsync<AfterSalesOrderNegotiationHistory>(x => x.AfterSalesOrderId == returned.Id)).Count);

        // Needs the Redis server named by Redis:Configuration. Contains is used because the stream
        // keeps entries from earlier runs and other cases.
        using var redis = await ConnectionMultiplexer.ConnectAsync(ConfigHelper.Configuration["Redis:Configuration"]!);
        var stream = await redis.GetDatabase().StreamRangeAsync("ShopOrderGoodsStreamKey");
        Assert.Contains(stream, x => x["ShopOrderGoodsId"] == returned.ShopOrderGoodsId.ToString());
    }

    [Fact]
    public async Task CasesIdleUnderTenDaysOrWhoseNewestRecordShowsAnotherStatusAreLeftAlone()
    {
        // Nine idle days is under the limit, so the case keeps its status.
        var recent = await InsertCaseAsync(AfterSaleStatus.卖家审核通过, 9);
        // The case says 买家已退货, but its newest record says 卖家审核通过, so eleven idle days do not move
        // it.
        var moved = await InsertCaseAsync(AfterSaleStatus.买家已退货, 11, AfterSaleStatus.卖家审核通过);

        await _fixture.RunJobAsync<ShopAfterSalesOrderJob>();

        Assert.Equal(AfterSaleStatus.卖家审核通过, (await _fixture.FindAsync<AfterSalesOrders>(recent.Id)).AfterSaleStatus);
        Assert.Equal(AfterSaleStatus.买家已退货, (await _fixture.FindAsync<AfterSalesOrders>(moved.Id)).AfterSaleStatus);
    }

    [Fact]
    public async Task ACaseWithALinkedMallRequestIsCancelledEvenWhenLinkedMallDoesNotAnswer()
    {
        var approved = await InsertCaseAsync(AfterSaleStatus.卖家审核通过, 11);
        await _fixture.InsertAsync(new LinkedMallSubOrderAfterSale { AfterSaleOrderId = approved.Id, MainDistributionOrderId = "M2", SubDistributionOrderId = "S2", DisputeId = "D2" });
        // ConfigHelper.Configuration is shared by the whole process. The old endpoint is restored
        // in finally, so later tests in the collection do not hit the dead port.
        var endpoint = ConfigHelper.Configuration["LinkedMall:Endpoint"];
        // Nothing listens on the discard port.
        ConfigHelper.Configuration["LinkedMall:Endpoint"] = "http://127.0.0.1:9";
        try
        {
            await _fixture.RunJobAsync<ShopAfterSalesOrderJob>();
        }
        finally
        {
            ConfigHelper.Configuration["LinkedMall:Endpoint"] = endpoint;
        }

        // The case is cancelled even though LinkedMall never answered.
        Assert.Equal(AfterSaleStatus.卖家已取消, (await _fixture.FindAsync<AfterSalesOrders>(approved.Id)).AfterSaleStatus);
    }

    [Fact]
    public async Task LinkedMallsAnswerIsReturnedAndARefusalGivesEmpty()
    {
        // Resolves the service from a scope of its own, as a job would, and calls it directly
        // against the configured endpoint.
        using var scope = _fixture.Application.ServiceProvider.CreateScope();
        var linkedMall = scope.ServiceProvider.GetRequiredService<IShopLinkedMallAppService>();

        // A full request gets back LinkedMall's answer, which names the dispute D3.
        Assert.Contains("D3", await linkedMall.CancelRefund4DistributionAsync(new CancelRefund4DistributionRequestDto { MainDistributionOrderId = "M3", SubDistributionOrderId = "S3", DisputeId = "D3" }));
        // With only the main order id, the request is refused and the call returns an empty string
        // rather than throwing.
        Assert.Equal(string.Empty, await linkedMall.CancelRefund4DistributionAsync(new CancelRefund4DistributionRequestDto { MainDistributionOrderId = "M3" }));
    }
}
