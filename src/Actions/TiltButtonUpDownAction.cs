/*
 * A Redux action carrying a tilt button parameter, which is TiltParameter.None when not set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class TiltButtonUpDownAction: IAction
{
    #region プロパティ

    /// <summary>
    /// Tilt ParameterParameterが格納されているかどうか
    /// </summary>
    public TiltParameter Parameter { get; set; } = TiltParameter.None;

    #endregion
}
