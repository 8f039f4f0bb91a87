/*
 * A Redux action that carries the camera lists when device settings are saved.
 */
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

public class DeviceCameraSettingSaveButtonClickedAction: IAction
{
    #region プロパティ

    public List<Camera> Value { get; set; }

    /// <summary>
    /// A separate list for the second camera kind; neither list is initialized.
    /// </summary>
    public List<McoCamera> McoCameras { get; set; }

    #endregion
}
