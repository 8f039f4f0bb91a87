/*
 * A Redux action carrying the tilt slider value, which may be null.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class TiltSliderValueChangedAction: IAction
{
    /// <summary>
    /// 選択したぼたんの値
    /// </summary>
    public double? Ticks { get; set; }
}
