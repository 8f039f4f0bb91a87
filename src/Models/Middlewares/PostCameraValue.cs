/*
 * Describes one camera in a registration POST: its id, device type, connection details, position,
 * orientation and an optional virtual camera id. CameraId is a plain int, so an unset id is 0.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 登録するカメラの情報を格納するクラス
/// </summary>
public class PostCameraValue
{
    /// <summary>
    /// IDを格納するプロパティ
    /// </summary>
    [JsonPropertyName("cameraId")]
    public int CameraId { get; set; }

    /// <summary>
    /// Nested object under "deviceType" holding a type string, the same shape GetCameraValue reads
    /// back.
    /// </summary>
    [JsonPropertyName("deviceType")]
    public DeviceTypeValue DeviceType { get; set; }

    /// <summary>
    /// IPアドレスや認証情報、スタンバイ状態を格納するプロパティ
    /// </summary>
    [JsonPropertyName("cameraConnectionInformation")]
    public PostConnectionInformationValue CameraConnectionInformation { get; set; }

    /// <summary>
    /// カメラの座標情報を格納するプロパティ
    /// </summary>
    [JsonPropertyName("position")]
    public PositionValue Position { get; set; }

    /// <summary>
    /// カメラの向きを格納するプロパティ
    /// </summary>
    [JsonPropertyName("orientation")]
    public OrientationValue Orientation { get; set; }

    /// <summary>
    /// 仮想カメラのIDを格納するプロパティ
    /// </summary>
    [JsonPropertyName("virtualCameraId")]
    public int? VirtualCameraId { get; set; }
}
