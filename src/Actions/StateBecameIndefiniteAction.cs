/*
 * A Redux action that names affected cameras both by ID and by MAC address, with the overhead
 * flag.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class StateBecameIndefiniteAction: IAction
{
    public required List<int> IdList { get; set; }
    public required List<string> MacAddressList { get; set; }
    public required bool IsOverheadCam { get; set; }
}
