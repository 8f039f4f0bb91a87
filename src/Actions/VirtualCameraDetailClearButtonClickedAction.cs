/*
 * Clears a virtual camera's settings in a role set.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class VirtualCameraDetailClearButtonClickedAction : IAction
{
    public int Id { get; set; }

    public int RoleSetId { get; set; }
}
