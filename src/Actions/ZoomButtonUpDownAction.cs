/*
 * A Redux action carrying a zoom button parameter, which is ZoomParameter.None when not set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ZoomButtonUpDownAction: IAction
{
    #region プロパティ

    /// <summary>
    /// Zoom Parameterが格納されているかどうか
    /// </summary>
    public ZoomParameter Parameter { get; set; } = ZoomParameter.None;

    #endregion
}
