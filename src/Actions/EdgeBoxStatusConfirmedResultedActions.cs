/*
 * A Redux action that carries the result of an edge box status check. For each entity kind it
 * holds a pair of lists: objects to modify and integer IDs to remove. It also carries the current
 * stage, no-track areas, calibration and MCO settings.
 */
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

public class EdgeBoxStatusConfirmedResultedActions: IAction
{
    #region プロパティ

    /// <summary>
    /// Each ModifyList/RemoveList pair is nullable, so null means no change for that kind, and an
    /// empty list is still a list.
    /// </summary>
    public List<Camera>? CameraModifyList { get; set; }
    public List<int>? CameraRemoveList { get; set; }
    public List<VirtualCamera>? VirtualCameraModifyList { get; set; }
    public List<int>? VirtualCameraRemoveList { get; set; }
    public List<RoleSet>? RoleSetModifyList { get; set; }
    public List<int>? RoleSetRemoveList { get; set; }
    public List<Role>? RoleModifyList { get; set; }
    public List<int>? RoleRemoveList { get; set; }
    public List<Camera>? OverheadCameraModifyList { get; set; }
    public List<int>? OverheadCameraRemoveList { get; set; }
    public List<McoCamera>? McoCameraModifyList { get; set; }
    public List<int>? McoCameraRemoveList { get; set; }

    /// <summary>
    /// These four members are non-nullable but have no initializer, so they stay null until the
    /// sender sets them.
    /// </summary>
    public Stage Stage { get; set; }

    public List<NoTrackArea> NoTrackAreas { get; set; }

    public Calibration Calibration { get; set; }

    public McoSettings McoSettings { get; set; }

    #endregion
}
