/*
 * A Redux action reporting, per MAC address, whether the camera could be reached.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class IPv4AddressConnectionConfirmedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// MACアドレス
    /// </summary>
    public string? MacAddress { get; set; }

    /// <summary>
    /// カメラの通信状態
    /// </summary>
    public bool CanConnect { get; set; }

    #endregion
}
