/*
 * Checks ShopGroupSolitaireJob. A campaign has one SKU and one buyer whose avatar sits in
 * ExtraProperties. Orders are joined to the campaign through GroupSolitaireOrder rows, and each
 * order holds three of the SKU. The job handles only paid orders. It adds them to JoinCount, adds
 * their counts to PurchaseCount, and puts their buyers into OrderGoodsJson, newest payment first,
 * keeping twenty. Each handled order is marked IsSynchronous. Unpaid orders are neither counted
 * nor marked.
 */
using Newtonsoft.Json;
using Volo.Abp.Identity;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.Order.Enums;
using QuaviNia.XTime.Shop.Shop.Dto;
using QuaviNia.XTime.Shop.Tasks.Job;

namespace QuaviNia.XTime.Shop.Tasks.Tests;

[Collection(nameof(ShopTasksFixture))]
public class ShopGroupSolitaireJobTests
{
    private readonly ShopTasksFixture _fixture;

    public ShopGroupSolitaireJobTests(ShopTasksFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// An order of <paramref name="user"/> in the campaign, one line of the SKU, not yet counted.
    /// </summary>
    private async Task<GroupSolitaireOrder> InsertOrderAsync(GroupSolitaire groupSolitaire, GroupSolitaireGoods goods, IdentityUser user, PaymentStatus paymentStatus, DateTime payDate)
    {
        // CreatorId ties the order to the user, whose Name and Avatar appear in the buyer list.
        var order = new Orders { Id = Guid.NewGuid(), PaymentStatus = paymentStatus, PayDate = payDate, CreatorId = user.Id };
        var groupSolitaireOrder = new GroupSolitaireOrder { Id = Guid.NewGuid(), GroupSolitaireId = groupSolitaire.Id, OrderId = order.Id };
        // Each order is one line of three, so two paid orders give a PurchaseCount of 6.
        await _fixture.InsertAsync(order, groupSolitaireOrder, new OrderGoods { OrderId = order.Id, SKUId = goods.SkuId, GoodsName = "Tea", Count = 3 });
        return groupSolitaireOrder;
    }

    private async Task<(GroupSolitaire, GroupSolitaireGoods, IdentityUser)> InsertCampaignAsync(string? orderGoodsJson = null)
    {
        // A null OrderGoodsJson means the campaign starts with no stored buyers.
        var groupSolitaire = new GroupSolitaire { Id = Guid.NewGuid(), OrderGoodsJson = orderGoodsJson };
        var goods = new GroupSolitaireGoods { Id = Guid.NewGuid(), GroupSolitaireId = groupSolitaire.Id, SkuId = Guid.NewGuid() };
        // The job reads the buyer's avatar from the Avatar extra property.
        var user = new IdentityUser { Id = Guid.NewGuid(), Name = "Ann", ExtraProperties = { ["Avatar"] = "ann.png" } };
        await _fixture.InsertAsync(groupSolitaire, goods, user);
        return (groupSolitaire, goods, user);
    }

    [Fact]
    public async Task PaidOrdersAreCountedListedAndMarked()
    {
        var (groupSolitaire, goods, user) = await InsertCampaignAsync();
        // Paid two hours and one hour ago, so the second order's buyer must come first in the
        // list.
        var first = await InsertOrderAsync(groupSolitaire, goods, user, PaymentStatus.Paid, DateTime.Now.AddHours(-2));
        var second = await InsertOrderAsync(groupSolitaire, goods, user, PaymentStatus.Paid, DateTime.Now.AddHours(-1));

        await _fixture.RunJobAsync<ShopGroupSolitaireJob>();

        var counted = await _fixture.FindAsync<GroupSolitaire>(groupSolitaire.Id);
        Assert.Equal(2, counted.JoinCount);
        Assert.Equal(6, (await _fixture.FindAsync<GroupSolitaireGoods>(goods.Id)).PurchaseCount);
        // The buyer list is stored as JSON on the campaign and read back here.
        var buyers = JsonConvert.DeserializeObject<List<ShopGroupSolitaireGoodsConfig>>(counted.OrderGoodsJson!)!;
        Assert.Equal(2, buyers.Count);
        Assert.True(buyers[0].PayDate > buyers[1].PayDate);
        Assert.All(buyers, x => Assert.Equal((user.Id, "Ann", "ann.png", "Tea", 3), (x.UserId!.Value, x.UserName, x.Avatar, x.GoodsName, x.Count)));
        Assert.True((await _fixture.FindAsync<GroupSolitaireOrder>(first.Id)).IsSynchronous);
        Assert.True((await _fixture.FindAsync<GroupSolitaireOrder>(second.Id)).IsSynchronous);
    }

    [Fact]
    public async Task AnUnpaidOrderIsNeitherCountedNorMarked()
    {
        var (groupSolitaire, goods, user) = await InsertCampaignAsync();
        await InsertOrderAsync(groupSolitaire, goods, user, PaymentStatus.Paid, DateTime.Now);
        var unpaid = await InsertOrderAsync(groupSolitaire, goods, user, PaymentStatus.Unpaid, DateTime.Now);

        await _fixture.RunJobAsync<ShopGroupSolitaireJob>();

        // Only the paid order counts, so JoinCount is 1 even though two orders joined.
        Assert.Equal(1, (await _fixture.FindAsync<GroupSolitaire>(groupSolitaire.Id)).JoinCount);
        Assert.False((await _fixture.FindAsync<GroupSolitaireOrder>(unpaid.Id)).IsSynchronous);
    }

    [Fact]
    public async Task TheRecentBuyerListKeepsTheNewestTwenty()
    {
        // Fifteen stored buyers paid 29 down to 15 days ago (i = 1 gives −29, i = 15 gives −15).
        var stored = Enumerable.Range(1, 15).Select(i => new ShopGroupSolitaireGoodsConfig { PayDate = DateTime.Now.AddDays(-30 + i) }).ToList();
        var (groupSolitaire, goods, user) = await InsertCampaignAsync(JsonConvert.SerializeObject(stored));
        // Ten new buyers paid 1 to 10 minutes ago, all newer than any stored buyer.
        var payDates = Enumerable.Range(1, 10).Select(i => DateTime.Now.AddMinutes(-i)).ToList();
        foreach (var payDate in payDates)
        {
            await InsertOrderAsync(groupSolitaire, goods, user, PaymentStatus.Paid, payDate);
        }

        await _fixture.RunJobAsync<ShopGroupSolitaireJob>();

        var buyers = JsonConvert.DeserializeObject<List<ShopGroupSolitaireGoodsConfig>>((await _fixture.FindAsync<GroupSolitaire>(groupSolitaire.Id)).OrderGoodsJson!)!;
        // That makes 25 buyers, of which 20 are kept, newest first. These are the ten new ones,
        // then the stored ones paid 15 to 24 days ago; the five oldest drop out.
        Assert.Equal(payDates.Concat(stored.Select(x => x.PayDate!.Value)).OrderDescending().Take(20), buyers.Select(x => x.PayDate!.Value));
    }
}
