// Stand-in for LinkedMall, the supplier's distribution platform, which can't be had here: a plain
// web app on localhost that answers the one call the tasks service makes, withdrawing a refund
// request (POST /cancelRefund4Distribution). It succeeds, naming the dispute, when all three ids
// are given, answers 400 otherwise, and prints each call it gets. Nothing is stored.
var app = WebApplication.Create(args);

app.MapPost("/cancelRefund4Distribution", (CancelRefund4DistributionRequest request) =>
{
    Console.WriteLine($"cancelRefund4Distribution: MainDistributionOrderId={request.MainDistributionOrderId}, SubDistributionOrderId={request.SubDistributionOrderId}, DisputeId={request.DisputeId}");
    if (string.IsNullOrEmpty(request.MainDistributionOrderId) || string.IsNullOrEmpty(request.SubDistributionOrderId) || string.IsNullOrEmpty(request.DisputeId))
    {
        return Results.BadRequest(new { Success = false, Message = "MainDistributionOrderId, SubDistributionOrderId and DisputeId are required" });
    }
    return Results.Ok(new { Success = true, request.DisputeId });
});

app.Run();

record CancelRefund4DistributionRequest(string? MainDistributionOrderId, string? SubDistributionOrderId, string? DisputeId);
