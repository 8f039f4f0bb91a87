/*
 * The main window's tabs, in menu order.
 */
namespace RoleSettingApp.Models.States;

public enum MenuTab
{
    RoleSetting,
    MonitoringSetting,
    DeviceSetting,
    SystemSetting,
    Calibration
}
