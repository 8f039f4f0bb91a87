/*
 * Sets the leader of a follower role in a role set's role diagram.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class RoleDiagramChangedActions : IAction
{
    public int RoleSetId { get; set; }

    public int Leader { get; set; }

    public int Follower { get; set; }
}
