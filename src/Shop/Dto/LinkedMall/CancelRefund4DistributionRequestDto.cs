namespace QuaviNia.XTime.Shop.Shop.Dto.LinkedMall;

/// <summary>
/// Names the LinkedMall refund request to withdraw.
/// </summary>
public class CancelRefund4DistributionRequestDto
{
    /// <summary>
    /// LinkedMall's main distribution order.
    /// </summary>
    public string? MainDistributionOrderId { get; set; }

    /// <summary>
    /// LinkedMall's sub distribution order.
    /// </summary>
    public string? SubDistributionOrderId { get; set; }

    /// <summary>
    /// LinkedMall's dispute.
    /// </summary>
    public string? DisputeId { get; set; }
}
