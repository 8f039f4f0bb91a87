/*
 * Holds the result of a device connection-state fetch as an immutable success flag, HTTP status
 * and timeout flag, all fixed by the constructor.
 */
using System.Net;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// デバイス接続状態取得処理の結果を格納するクラス
/// </summary>
public class DeviceStateResult : ICameraAccessResult
{
    /// <summary>
    /// isTimeout defaults to false, so a caller whose request timed out must pass true itself;
    /// otherwise only the status code shows what happened.
    /// </summary>
    public DeviceStateResult(bool isSuccess, HttpStatusCode statusCode, bool isTimeout = false)
    {
        this.IsSuccess = isSuccess;
        this.IsTimeout = isTimeout;
        this.StatusCode = statusCode;
    }

    /// <summary>
    /// 結果格納用プロパティ
    /// </summary>
    public bool IsSuccess { get; }

    /// <summary>
    /// ステータスコード
    /// </summary>
    public HttpStatusCode StatusCode { get; }

    /// <summary>
    /// 通信でタイムアウトが発生したかを判断するフラグ
    /// </summary>
    public bool IsTimeout { get; }
}
