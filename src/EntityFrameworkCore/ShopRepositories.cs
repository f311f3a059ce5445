/*
 * Supplies one EF Core repository per shop entity, each keyed by Guid and built on ShopDbContext.
 * Each class only joins the generic EfCoreRepository to its entity's repository interface, so code
 * that asks for the interface gets this implementation. All repositories resolved in one DI scope
 * share that scope's context, so one context tracks all their changes.
 */
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using QuaviNia.XTime.Shop.Distribution;
using QuaviNia.XTime.Shop.Goods;
using QuaviNia.XTime.Shop.LinkedMall;
using QuaviNia.XTime.Shop.Marketing;
using QuaviNia.XTime.Shop.Order;
using QuaviNia.XTime.Shop.User;

namespace QuaviNia.XTime.Shop.EntityFrameworkCore;

// The EF Core repositories behind the repository interfaces, registered by convention.

public class AfterSalesOrdersRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, AfterSalesOrders, Guid>(dbContext), IAfterSalesOrdersRepository;

/// <summary>
/// To add an entity, add a DbSet to ShopDbContext, an interface beside the entity and a line like
/// these. Without the DbSet, nothing here puts the type in the model, so EnsureCreatedAsync makes
/// no table for it.
/// </summary>
public class AfterSalesOrderRecordsRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, AfterSalesOrderRecords, Guid>(dbContext), IAfterSalesOrderRecordsRepository;

public class AfterSalesOrderNegotiationHistoryRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, AfterSalesOrderNegotiationHistory, Guid>(dbContext), IAfterSalesOrderNegotiationHistoryRepository;

public class TotalOrdersRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, TotalOrders, Guid>(dbContext), ITotalOrdersRepository;

public class OrdersRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, Orders, Guid>(dbContext), IOrdersRepository;

/// <summary>
/// OrderGoods rows point to their order only by OrderId, with no navigation property, so an order's
/// lines are fetched through this repository by that id.
/// </summary>
public class OrderGoodsRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, OrderGoods, Guid>(dbContext), IOrderGoodsRepository;

public class OrderGrouponRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, OrderGroupon, Guid>(dbContext), IOrderGrouponRepository;

/// <summary>
/// Goods.Goods names the entity class; a bare Goods would resolve to its namespace.
/// </summary>
public class GoodsRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, Goods.Goods, Guid>(dbContext), IGoodsRepository;

public class GoodsSkuRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, GoodsSku, Guid>(dbContext), IGoodsSkuRepository;

public class GroupSolitaireRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, GroupSolitaire, Guid>(dbContext), IGroupSolitaireRepository;

public class GroupSolitaireGoodsRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, GroupSolitaireGoods, Guid>(dbContext), IGroupSolitaireGoodsRepository;

public class GroupSolitaireOrderRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, GroupSolitaireOrder, Guid>(dbContext), IGroupSolitaireOrderRepository;

public class MarketingGroupBuyRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, MarketingGroupBuy, Guid>(dbContext), IMarketingGroupBuyRepository;

public class MarketingGroupBuyOrderRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, MarketingGroupBuyOrder, Guid>(dbContext), IMarketingGroupBuyOrderRepository;

public class UserCouponsRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, UserCoupons, Guid>(dbContext), IUserCouponsRepository;

/// <summary>
/// IdentityUser comes from ABP Identity, yet its table is made in this same SQLite database because
/// ShopDbContext's Users set puts it in this model.
/// </summary>
public class UsersRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, IdentityUser, Guid>(dbContext), IUsersRepository;

public class LinkedMallSubOrderRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, LinkedMallSubOrder, Guid>(dbContext), ILinkedMallSubOrderRepository;

public class LinkedMallSubOrderAfterSaleRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, LinkedMallSubOrderAfterSale, Guid>(dbContext), ILinkedMallSubOrderAfterSaleRepository;

/// <summary>
/// Offers only the generic repository members, since IDistributionCommissionRepository adds none.
/// </summary>
public class DistributionCommissionRepository(ShopDbContext dbContext) : EfCoreRepository<ShopDbContext, DistributionCommission, Guid>(dbContext), IDistributionCommissionRepository;
