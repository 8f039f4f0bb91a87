/*
 * A Redux action carrying the pan slider value, which may be null.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class PanSliderValueChangedAction: IAction
{
    /// <summary>
    /// 選択したぼたんの値
    /// </summary>
    public double? Ticks { get; set; }
}
