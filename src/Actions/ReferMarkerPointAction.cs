/*
 * A Redux action carrying a pan and tilt pair as plain integers.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ReferMarkerPointAction: IAction
{
    public int PanValue { get; set; }
    public int TiltValue { get; set; }
}
