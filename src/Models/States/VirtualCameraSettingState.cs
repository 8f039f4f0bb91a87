/*
 * Holds the virtual camera list under edit next to the snapshot taken when editing began, plus the
 * role set in view and the last renamed camera. IsDirty compares the two lists through
 * Common.Utils.DiffItems.
 */
using RoleSettingApp.Common;

namespace RoleSettingApp.Models.States;
public class VirtualCameraSettingState
{
    public List<VirtualCamera>? VirtualCameraList { get; set; }
    public List<VirtualCamera>? EditingStartSetting { get; set; }
    public (int Id, string CameraName) ChangedCameraName { get; set; }
    // RoleSet ID(This value corresponds to the selection of RoleSetSettingView)
    public int RoleSetId { get; set; } = 1;

    public bool IsDirty
    {
        get
        {
            if(EditingStartSetting is not null  && VirtualCameraList is not null)
            {
                var diff = Common.Utils.DiffItems(EditingStartSetting, VirtualCameraList);
                var added = diff.modify;
                var deleted = diff.remove;

                return added.Count > 0 || deleted.Count > 0;
            }
            // When a list is missing, only both null counts as clean; one null and one present
            // counts as a change.
            return EditingStartSetting != null || VirtualCameraList != null;
        }
    }
    public VirtualCameraSettingState() { }
    /// <summary>
    /// Copies a previous state and shares its list references; a null source gives role set 1 and
    /// the name pair (0, empty).
    /// </summary>
    public VirtualCameraSettingState(VirtualCameraSettingState? value)
    {
        var virtualCameraList = value?.VirtualCameraList;
        var editingStartSetting = value?.EditingStartSetting;
        var roleSetId = value?.RoleSetId ?? 1;
        var changedCameraName = value?.ChangedCameraName ?? (0, string.Empty);
        VirtualCameraList = virtualCameraList;
        EditingStartSetting = editingStartSetting;
        RoleSetId = roleSetId;
        ChangedCameraName = changedCameraName;
    }
}
