namespace QuaviNia.XTime.Common.ComponentModel;

/// <summary>
/// Describes a class for people, such as a job in the scheduler.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class RemarkAttribute : Attribute
{
    /// <summary>
    /// The description.
    /// </summary>
    public string? Description { get; set; }
}
