/*
 * Pairs a nullable machine status with a nullable performance reading.
 */
namespace RoleSettingApp.Models.States;
public class McoStatus
{
    public MachineStatus Status { get; set; }
    public Performance? Performance { get; set; }
}
