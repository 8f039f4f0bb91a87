/*
 * A Redux action carrying the MAC addresses of removed cameras; the list is required.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ConnectedCameraRemovedAction: IAction
{
    public required List<string> MacAddressList { get; set; }
}
