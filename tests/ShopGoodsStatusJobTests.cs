/*
 * Checks ShopGoodsStatusJob. Goods set to 定时上架 whose OpeningTime passed a minute ago become 开售中
 * with opening type 立即上架. Their SKUs become 开售中 too. The job does this only for the fixture's
 * tenant; goods of another tenant stay 定时上架.
 */
using QuaviNia.XTime.Shop.Enum;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.Tasks.Job;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopGoodsStatusJobTests
{
    private readonly ShopTasksFixture _fixture;

    public ShopGoodsStatusJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// A null tenantId lets InsertAsync give the goods the fixture's tenant. The opening time is
    /// already one minute past.
    /// </summary>
    private static Goods.Goods TimedGoods(Guid? tenantId = null) => new()
    {
        Id = Guid.NewGuid(), TenantId = tenantId, Status = GoodsStatus.定时上架, OpeningTimeType = GoodsOpeningTimeType.定时上架, OpeningTime = DateTime.Now.AddMinutes(-1)
    };

    [Fact]
    public async Task TimedGoodsGoOnSaleWithTheirSkus()
    {
        var goods = TimedGoods();
        var goodsSku = new GoodsSku { Id = Guid.NewGuid(), GoodsId = goods.Id, Status = GoodsStatus.定时上架 };
        await _fixture.InsertAsync(goods, goodsSku);

        await _fixture.RunJobAsync<ShopGoodsStatusJob>();

        var released = await _fixture.FindAsync<Goods.Goods>(goods.Id);
        Assert.Equal((GoodsStatus.开售中, GoodsOpeningTimeType.立即上架), (released.Status, released.OpeningTimeType));
        Assert.Equal(GoodsStatus.开售中, (await _fixture.FindAsync<GoodsSku>(goodsSku.Id)).Status);
    }

    [Fact]
    public async Task AnotherTenantsGoodsAreNotReleased()
    {
        // A random tenant, which is not the tenant the jobs work for.
        var goods = TimedGoods(Guid.NewGuid());
        await _fixture.InsertAsync(goods);

        await _fixture.RunJobAsync<ShopGoodsStatusJob>();

        Assert.Equal(GoodsStatus.定时上架, (await _fixture.FindAsync<Goods.Goods>(goods.Id)).Status);
    }
}
