/*
 * The edit state of a camera row.
 */
namespace RoleSettingApp.ViewModels;

public enum ObservableCameraEditStatus
{
    None,
    Deleted
}
