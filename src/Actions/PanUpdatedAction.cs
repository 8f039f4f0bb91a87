/*
 * A Redux action reporting a camera's pan value, keyed by MAC address. Both values are strings and
 * are empty unless set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class PanUpdatedAction: IUpdateInfoAction
{
    #region プロパティ

    /// <summary>
    /// MACアドレス
    /// </summary>
    public string MacAddress { get; set; } = string.Empty;

    /// <summary>
    /// 姿勢情報
    /// </summary>
    public string Pan { get; set; } = string.Empty;

    #endregion
}
