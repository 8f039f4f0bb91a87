using System.Xml.Serialization;
using System.Text.Json.Serialization;
using System.Windows.Controls;
using System.Net.Sockets;
using System.Numerics;
using NLog;
using System.Net.NetworkInformation;
using System.Xml.Schema;
using RoleSettingApp.Models.Middlewares;

namespace RoleSettingApp.Models;

/// <summary>
/// 一時保存用の設定情報
/// </summary>
public class ImportExportConfig
{
    /// <summary>
    /// システム情報
    /// </summary>
    public SystemInformation SystemInformation { get; set; } = new SystemInformation();

    /// <summary>
    /// ステージ、NoTrackAreaプロパティ
    /// </summary>
    public StageAndNoTrackAreaSetting StageAndNoTrackAreaSetting { get; set; } = new StageAndNoTrackAreaSetting();

    /// <summary>
    /// デバイス情報プロパティ
    /// </summary>
    public DeviceSetting DeviceSetting { get; set; } = new DeviceSetting();

    /// <summary>
    /// カメラ情報プロパティ
    /// </summary>
    public RoleSetting RoleSetting { get; set; } = new RoleSetting();

    // システム情報
    public bool ExistSystemInformation { get; set; }

    // デバイス情報ファイル
    public bool ExistDeviceSetting { get; set; }

    /// <summary>
    /// キャリブレーション情報ファイル
    /// </summary>
    public bool ExistCaibrationSetting { get; set; }

    /// <summary>
    /// カメラ情報ファイル
    /// </summary>
    public bool ExistRoleSetting { get; set; }

    /// <summary>
    /// ステージ＋NoTrackAreaファイル
    /// </summary>
    public bool ExistStageNoTrackAreaSetting { get; set; }
}
