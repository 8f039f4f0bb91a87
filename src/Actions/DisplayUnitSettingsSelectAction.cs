using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class DisplayUnitSettingsSelectAction: IAction
{
    #region プロパティ

    /// <summary>
    /// 表示単位
    /// </summary>
    /// <remarks>
    /// パーセンテージかメートルのいずれか
    /// </remarks>
    public required DisplayUnit DisplayUnit { get; set; }

    #endregion
}
