/*
 * Assigns a role to a virtual camera in a role set.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class RelationshipDiagramChangedAction : IAction
{
    public int RoleSetId { get; set; }

    public int VirtualCameraId { get; set; }

    public int RoleId { get; set; }
}
