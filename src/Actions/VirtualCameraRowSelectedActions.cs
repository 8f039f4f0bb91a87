/*
 * Tells that a virtual camera row was selected.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class VirtualCameraRowSelectedActions : IAction
{
}
