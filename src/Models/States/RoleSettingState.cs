/*
 * Holds the roles of the selected role set under edit and the snapshot taken when editing began.
 * IsDirty diffs the two through Common.Utils.DiffItems and is true when any role was added or
 * deleted, and also true when exactly one list is null.
 */
namespace RoleSettingApp.Models.States;

public class RoleSettingState
{
    // List of roles included in the Role Set(This list is retrieved for the RoleSet ID specified in RoleSetSettingView)
    public List<Role>? RoleList { get; set; }
    public List<Role>? EditingStartSetting { get; set; }
    // RoleSet ID(This value corresponds to the selection of RoleSetSettingView)
    public int RoleSetId { get; set; } = 1;
    public bool IsDirty
    {
        get
        {
            if(EditingStartSetting is not null  && RoleList is not null)
            {
                var diff = Common.Utils.DiffItems(EditingStartSetting, RoleList);
                var added = diff.modify;
                var deleted = diff.remove;

                return added.Count > 0 || deleted.Count > 0;
            }
            return EditingStartSetting != null || RoleList != null;
        }
    }

    public RoleSettingState() { }

    /// <summary>
    /// Copies the list references as they are; a null source falls back to role set 1.
    /// </summary>
    public RoleSettingState(RoleSettingState? value)
    {
        var roleList = value?.RoleList;
        var editingStartSetting = value?.EditingStartSetting;
        var roleSetId = value?.RoleSetId ?? 1;
        RoleList = roleList;
        EditingStartSetting = editingStartSetting;
        RoleSetId = roleSetId;
    }
}
