using Redux;

namespace RoleSettingApp.Actions;

/// <summary>
/// 切断を検知したときのActionです
/// </summary>
public class DisconnectionDetectedAction: IStopPollingRequestAction
{
    #region プロパティ

    /// <summary>
    /// カメラの通信停止要求をしたカメラのMACアドレス
    /// </summary>
    public string? MacAddress { get; set; }

    #endregion
}
