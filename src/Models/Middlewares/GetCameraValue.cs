/*
 * Describes one registered camera as read back: its id, device type, camera and sub-device
 * connection details, position, orientation and an optional virtual camera id. It mirrors
 * PostCameraValue, but the connection block uses the richer read type and a sub-device block is
 * added.
 */
using System.Text.Json.Serialization;
using static RoleSettingApp.Models.States.Standby;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 登録したカメラの情報を格納するクラス
/// </summary>
public class GetCameraValue
{
    /// <summary>
    /// IDを格納するプロパティ
    /// </summary>
    [JsonPropertyName("cameraId")]
    public int CameraId { get; set; }

    /// <summary>
    /// Device type is a nested object with a type string, not a bare string.
    /// </summary>
    [JsonPropertyName("deviceType")]
    public DeviceTypeValue DeviceType { get; set; }

    /// <summary>
    /// IPアドレスや認証情報、スタンバイ状態を格納するプロパティ
    /// </summary>
    [JsonPropertyName("cameraConnectionInformation")]
    public GetConnectionInformationValue CameraConnectionInformation { get; set; }

    /// <summary>
    /// IPアドレスや認証情報、スタンバイ状態を格納するプロパティ
    /// </summary>
    [JsonPropertyName("subDeviceConnectionInformation")]
    public GetSubDeviceConnectionInformationValue SubDeviceConnectionInformation { get; set; }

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
