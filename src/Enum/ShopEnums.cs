namespace QuaviNia.XTime.Shop.Enum;

/// <summary>
/// 售后状态
/// </summary>
public enum AfterSaleStatus
{
    卖家审核通过,
    买家已退货,
    卖家已收货,
    卖家已取消,
    已完成
}

/// <summary>
/// 售后类型
/// </summary>
public enum AfterSaleType
{
    仅退款,
    退货退款
}

/// <summary>
/// 操作人类型
/// </summary>
public enum OperatorType
{
    系统
}

/// <summary>
/// 订单状态
/// </summary>
public enum OrderStatus
{
    待支付,
    进行中,
    已出单,
    已完成,
    已签收,
    已关闭
}

/// <summary>
/// 商品状态
/// </summary>
public enum GoodsStatus
{
    定时上架,
    开售中
}

/// <summary>
/// 商品上架方式
/// </summary>
public enum GoodsOpeningTimeType
{
    立即上架,
    定时上架
}

/// <summary>
/// 拼团活动状态
/// </summary>
public enum ShopMarketingGroupBuyStatus
{
    拼团中,
    拼团成功
}

/// <summary>
/// 支付状态
/// </summary>
public enum ShopPaymentStatus
{
    客户未付款,
    客户已付款
}
