/*
 * ABP module for the shop task host that brings in Quartz integration, the shop application layer
 * and EF Core data access.
 */
using Volo.Abp.Modularity;
using Volo.Abp.Quartz;
using QuaviNia.XTime.Shop.EntityFrameworkCore;


namespace QuaviNia.XTime.Shop.Tasks;

[DependsOn(
    typeof(AbpQuartzModule),
    typeof(ShopApplicationModule),
    typeof(ShopEntityFrameworkCoreModule)
    )] 
public class ShopTasksModule : AbpModule
{
    public ShopTasksModule()
    {
    }
}
