/*
 * A Redux action carrying the measuring flag, which is false unless set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class UpdateIsMeasuringAction: IAction
{
    public bool IsMeasuring { get; set; } = false;
}
