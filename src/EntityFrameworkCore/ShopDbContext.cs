/*
 * Maps the shop's entities, plus ABP's IdentityUser, onto one EF Core context. Each DbSet property
 * puts its entity type in the model, so the module's EnsureCreatedAsync makes a table for it. The
 * repositories take this context and work through these sets.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;
using QuaviNia.XTime.Shop.Distribution;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.LinkedMall;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.User;

namespace QuaviNia.XTime.Shop.EntityFrameworkCore;

/// <summary>
/// The shop's database.
/// </summary>
public class ShopDbContext : AbpDbContext<ShopDbContext>
{
    /// <summary>
    /// Each property calls Set&lt;T&gt;() on every read instead of holding a field. The set belongs
    /// to this context instance, so entities queried through it are tracked by this context.
    /// </summary>
    public DbSet<AfterSalesOrders> AfterSalesOrders => Set<AfterSalesOrders>();
    public DbSet<AfterSalesOrderRecords> AfterSalesOrderRecords => Set<AfterSalesOrderRecords>();
    public DbSet<AfterSalesOrderNegotiationHistory> AfterSalesOrderNegotiationHistory => Set<AfterSalesOrderNegotiationHistory>();
    public DbSet<TotalOrders> TotalOrders => Set<TotalOrders>();
    public DbSet<Orders> Orders => Set<Orders>();
    public DbSet<OrderGoods> OrderGoods => Set<OrderGoods>();
    public DbSet<OrderGroupon> OrderGroupon => Set<OrderGroupon>();
    /// <summary>
    /// Written Goods.Goods because, inside this namespace, a bare Goods resolves to the
    /// QuaviNia.XTime.Shop.Goods namespace, not to the entity class.
    /// </summary>
    public DbSet<Goods.Goods> Goods => Set<Goods.Goods>();
    public DbSet<GoodsSku> GoodsSku => Set<GoodsSku>();
    public DbSet<GroupSolitaire> GroupSolitaire => Set<GroupSolitaire>();
    public DbSet<GroupSolitaireGoods> GroupSolitaireGoods => Set<GroupSolitaireGoods>();
    public DbSet<GroupSolitaireOrder> GroupSolitaireOrder => Set<GroupSolitaireOrder>();
    public DbSet<MarketingGroupBuy> MarketingGroupBuy => Set<MarketingGroupBuy>();
    public DbSet<MarketingGroupBuyOrder> MarketingGroupBuyOrder => Set<MarketingGroupBuyOrder>();
    public DbSet<UserCoupons> UserCoupons => Set<UserCoupons>();
    public DbSet<IdentityUser> Users => Set<IdentityUser>();
    public DbSet<LinkedMallSubOrder> LinkedMallSubOrder => Set<LinkedMallSubOrder>();
    public DbSet<LinkedMallSubOrderAfterSale> LinkedMallSubOrderAfterSale => Set<LinkedMallSubOrderAfterSale>();
    public DbSet<DistributionCommission> DistributionCommission => Set<DistributionCommission>();

    /// <summary>
    /// The options carry the SQLite connection string set up in the module; the tenant and
    /// data-filter services are passed on to the base unchanged.
    /// </summary>
    public ShopDbContext(DbContextOptions<ShopDbContext> options, ICurrentTenant currentTenant, IDataFilter dataFilter)
        : base(options, currentTenant, dataFilter)
    {
    }
}
