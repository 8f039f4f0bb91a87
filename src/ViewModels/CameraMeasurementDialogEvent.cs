/*
 * Empty payload published when the camera measurement dialog closes.
 */
namespace RoleSettingApp.ViewModels
{
    public class CameraMeasurementDialogEvent
    {
    }
}
