using Redux;

namespace RoleSettingApp.Actions;

/// <summary>
/// A Redux action that opens or closes the measurement dialog; it is closed unless set.
/// </summary>
public class UpdateIsCameraMeasurementDialogOpenedAction: IAction
{
    /// <remarks>
    /// trueのとき、カメラ測位ダイアログを開く
    /// </remarks>
    public bool IsOpened { get; set; } = false;
}
