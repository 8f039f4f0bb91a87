/*
 * A Redux action carrying a pan button parameter, which is PanParameter.None when not set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class PanButtonUpDownAction: IAction
{
    #region プロパティ

    /// <summary>
    /// Pan Parameterが格納されているかどうか
    /// </summary>
    public PanParameter Parameter { get; set; } = PanParameter.None;

    #endregion
}
