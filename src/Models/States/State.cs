/*
 * Root state tree that groups every slice: the application, the system, the devices, each settings
 * screen, video, calibration and analysis. Each slice starts as a new instance, so a fresh State
 * never holds a null slice.
 */
namespace RoleSettingApp.Models.States;

public class State
{
    public ApplicationState ApplicationState { get; set; } = new();
    public McoState McoState { get; set; } = new();
    public DeviceState DeviceState { get; set; } = new();
    public RoleSetSettingState RoleSetSettingState { get; set; } = new();
    public VirtualCameraSettingState VirtualCameraSettingState { get; set; } = new();
    public RoleSettingState RoleSettingState { get; set; } = new();
    public RoleDetailSettingState RoleDetailSettingState { get; set; } = new();
    public VideoState VideoState { get; set; } = new();
    public CalibrationSettingState CalibrationSettingState { get; set; } = new();
    public AnalysisState AnalysisState { get; set; } = new();
}
