/*
 * A Redux action asking the store to resume polling a recovered camera. It carries the MAC address
 * and the credentials, and all three may be null.
 */
using Redux;

namespace RoleSettingApp.Actions;

/// <summary>
/// 通信エラーが復旧したときのActionです
/// </summary>
public class ResumePollingAfterRecoveryAction: IAction
{
    #region プロパティ

    /// <summary>
    /// Pollingを再開するカメラのMACアドレス
    /// </summary>
    public string? MacAddress { get; set; }

    /// <summary>
    /// This value travels in the action as a plain string along with Password.
    /// </summary>
    public string? UserName { get; set; }

    public string? Password { get; set; }

    #endregion
}
