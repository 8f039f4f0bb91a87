/*
 * Empty payload type; both view models dispose themselves when it is published.
 */
namespace RoleSettingApp.ViewModels
{
    public class PtzSettingDialogEvent
    {
        public PtzSettingDialogEvent() { }
    }
}
