/*
 * A Redux action reporting a camera's maximum pan value as a string. Both members are empty unless
 * set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class PanMaxUpdatedAction: IUpdateInfoAction
{
    #region プロパティ

    /// <summary>
    /// MACアドレス
    /// </summary>
    public string MacAddress { get; set; } = string.Empty;

    /// <summary>
    /// 姿勢情報
    /// </summary>
    public string MaximumPan { get; set; } = string.Empty;

    #endregion
}
