/*
 * A Redux action raised as a polling failure for the camera with the given MAC address.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class FailedConfirmConnectionAction: IPollingFailedAction
{
    #region プロパティ

    /// <summary>
    /// MACアドレス
    /// </summary>
    public string? MacAddress { get; set; }

    #endregion
}
