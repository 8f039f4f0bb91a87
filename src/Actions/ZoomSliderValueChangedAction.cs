/*
 * A Redux action carrying the zoom slider value, which may be null.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ZoomSliderValueChangedAction: IAction
{
    /// <summary>
    /// 選択したぼたんの値
    /// </summary>
    public double? Ticks { get; set; }
}
