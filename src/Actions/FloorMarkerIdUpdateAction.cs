/*
 * A Redux action carrying a floor marker ID, which is zero unless set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class FloorMarkerIdUpdateAction: IAction
{
    public int FloorMarkerId { get; set; } = 0;
}
