namespace QuaviNia.XTime.Shop.Order.Enums;

/// <summary>
/// Whether an order is paid.
/// </summary>
public enum PaymentStatus
{
    Unpaid,
    Paid
}
