/*
 * A Redux action carrying what is needed to build a link to a device's settings page: an address,
 * a scheme choice and a port.
 */
using Redux;

namespace RoleSettingApp.Actions;

/// <summary>
/// Port is kept as a string, so the sender can pass it through unparsed; it and the address may be
/// null.
/// </summary>
public class SettingPageLinkClickedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// IPv4アドレス
    /// </summary>
    public string? IPv4Address { get; set; }

    /// <summary>
    /// HTTPS通信かどうか
    /// </summary>
    /// <remarks>
    /// trueのときはHTTPS通信
    /// falseのときはHTTP通信
    /// </remarks>
    public bool IsSsl { get; set; }

    /// <summary>
    /// ポート番号
    /// </summary>
    public string? Port { get; set; }

    #endregion
}
