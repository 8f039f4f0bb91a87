/*
 * A Redux action carrying an integer baseline distance value.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class BaselineDistanceUpdateAction: IAction
{
    public int Distance { get; set; }
}
