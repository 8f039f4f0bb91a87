/*
 * Canvas item that uses only the base geometry and adds no state.
 */
namespace RoleSettingApp.ViewModels
{
    public class StageObject : Drawable
    {
        public StageObject()
        {
        }
    }
}
