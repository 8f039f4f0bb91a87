/*
 * A Redux action that carries the differences found against the edge box during an import. It has
 * the same shape as the status-result action: a nullable modify and remove pair per entity kind.
 * It also carries the stage, no-track areas, calibration and MCO settings to apply.
 */
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

public class EdgeBoxDiffDetectedOnImportAction: IAction
{
    #region プロパティ

    /// <summary>
    /// Modified objects are sent whole, while removals are sent only as integer IDs.
    /// </summary>
    public List<Camera>? CameraModifyList { get; set; }
    public List<int>? CameraRemoveList { get; set; }
    public List<VirtualCamera>? VirtualCameraModifyList { get; set; }
    public List<int>? VirtualCameraRemoveList { get; set; }
    public List<RoleSet>? RoleSetModifyList { get; set; }
    public List<int>? RoleSetRemoveList { get; set; }
    public List<Role>? RoleModifyList { get; set; }
    public List<int>? RoleRemoveList { get; set; }

    /// <summary>
    /// The overhead and MCO camera pairs follow the same null-or-list rule as the pairs above.
    /// </summary>
    public List<Camera>? OverheadCameraModifyList { get; set; }
    public List<int>? OverheadCameraRemoveList { get; set; }
    public List<McoCamera>? McoCameraModifyList { get; set; }
    public List<int>? McoCameraRemoveList { get; set; }

    /// <summary>
    /// ステージ
    /// </summary>
    public Stage Stage { get; set; }

    /// <summary>
    /// TR除外領域
    /// </summary>
    public List<NoTrackArea> NoTrackAreas { get; set; }

    /// <summary>
    /// キャリブレーション設定
    /// </summary>
    public Calibration Calibration { get; set; }

    /// <summary>
    /// MCO設定
    /// </summary>
    public McoSettings McoSettings { get; set; }

    #endregion
}
