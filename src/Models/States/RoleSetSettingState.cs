/*
 * Holds the role set list under edit next to its snapshot from when editing began, plus an edit
 * state and an ApplyRequest value. IsDirty diffs the two lists through Common.Utils.DiffItems and
 * is true when any item was added or deleted.
 */
using System.Collections.Immutable;
using RoleSettingApp.Common;

namespace RoleSettingApp.Models.States;

public class RoleSetSettingState
{
    public List<RoleSet>? RoleSetList { get; set; }
    public List<RoleSet>? EditingStartSetting { get; set; }
    
    public EditState EditState { get; set; } = EditState.Unedit;
    public int ApplyRequest { get; set; } = 0;
    public bool IsDirty
    {
        get
        {
            if(EditingStartSetting is not null  && RoleSetList is not null)
            {
                var diff = Common.Utils.DiffItems(EditingStartSetting, RoleSetList);
                var added = diff.modify;
                var deleted = diff.remove;

                return added.Count > 0 || deleted.Count > 0;
            }
            // When a list is missing, two nulls are clean and a single null is dirty.
            return EditingStartSetting != null || RoleSetList != null;
        }
    }

    public RoleSetSettingState() { }

    /// <summary>
    /// A null source gives EditState.Unedit and ApplyRequest 0; list references are shared, not
    /// cloned.
    /// </summary>
    public RoleSetSettingState(RoleSetSettingState? value)
    {
        var roleSetList = value?.RoleSetList;
        var editingStartSetting = value?.EditingStartSetting;
        var editState = value?.EditState ?? EditState.Unedit;
        var applyRequest = value?.ApplyRequest ?? 0;
        RoleSetList = roleSetList;
        EditingStartSetting = editingStartSetting;
        EditState = editState;
        ApplyRequest = applyRequest;
    }
}
