/*
 * Checks ShopDistributionCommissionCalcJob, which reads its tenant and site from the JobParam
 * JSON. The job pays commission on orders of that site signed a day earlier. Each order line earns
 * its order's distributor Price × Count × CommissionRate, stamped with the job's tenant. Lines of
 * other sites earn nothing. Running the job twice over the same window pays a line once.
 */
using QuaviNia.XTime.Shop.Distribution;
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Tasks.Job;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopDistributionCommissionCalcJobTests
{
    private readonly ShopTasksFixture _fixture;

    public ShopDistributionCommissionCalcJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Doubled braces emit literal braces, giving {"TenantId":"&lt;fixture
    /// tenant&gt;","SiteCode":"&lt;site&gt;"}.
    /// </summary>
    private string JobParam(string siteCode) => $"{{\"TenantId\":\"{_fixture.TenantId}\",\"SiteCode\":\"{siteCode}\"}}";

    /// <summary>
    /// A signed order, signed one day back, with a distributor of its own.
    /// </summary>
    private static Orders SignedOrder(string siteCode) => new()
    {
        Id = Guid.NewGuid(), Status = OrderStatus.已签收, SignTime = DateTime.Now.AddDays(-1), SiteCode = siteCode, DistributorId = Guid.NewGuid()
    };

    [Fact]
    public async Task EachLineOfTheSitesSignedOrdersEarnsItsDistributorACommission()
    {
        // A fresh site code keeps signed orders left by other tests out of this job run.
        var siteCode = Guid.NewGuid().ToString();
        var order = SignedOrder(siteCode);
        var otherSiteOrder = SignedOrder("other-" + siteCode);
        await _fixture.InsertAsync(order, otherSiteOrder,
            new OrderGoods { OrderId = order.Id, Price = 100m, Count = 2, CommissionRate = 0.1m },
            new OrderGoods { OrderId = order.Id, Price = 50m, Count = 1, CommissionRate = 0.2m },
            new OrderGoods { OrderId = otherSiteOrder.Id, Price = 100m, Count = 1, CommissionRate = 0.1m });

        await _fixture.RunJobAsync<ShopDistributionCommissionCalcJob>(JobParam(siteCode));

        var commissions = await _fixture.ListAsync<DistributionCommission>(x => x.OrderId == order.Id || x.OrderId == otherSiteOrder.Id);
        // 100 × 2 × 0.1 = 20 and 50 × 1 × 0.2 = 10. The other site's line would have given a third
        // amount of 10, so only two rows prove it was skipped.
        Assert.Equal(new[] { 10m, 20m }, commissions.Select(x => x.Amount).Order());
        Assert.All(commissions, x => Assert.Equal((order.DistributorId, _fixture.TenantId), (x.DistributorId, x.TenantId!.Value)));
    }

    [Fact]
    public async Task ALineIsNotPaidTwiceOverOverlappingWindows()
    {
        var siteCode = Guid.NewGuid().ToString();
        var order = SignedOrder(siteCode);
        await _fixture.InsertAsync(order, new OrderGoods { OrderId = order.Id, Price = 10m, Count = 1, CommissionRate = 0.5m });

        await _fixture.RunJobAsync<ShopDistributionCommissionCalcJob>(JobParam(siteCode));
        await _fixture.RunJobAsync<ShopDistributionCommissionCalcJob>(JobParam(siteCode));

        // Two runs over overlapping windows still leave one commission of 10 × 1 × 0.5 = 5.
        Assert.Single(await _fixture.ListAsync<DistributionCommission>(x => x.OrderId == order.Id));
    }
}
