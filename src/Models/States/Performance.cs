/*
 * Holds a frame rate together with a score made of a level and an optional status.
 */
namespace RoleSettingApp.Models.States;

public class Performance
{
    public double Fps { get; set; }
    public PerformanceScore Score { get; set; } = new();
}

public class PerformanceScore
{
    public int Level { get; set; }
    public FpsStatus? Status { get; set; }
}
