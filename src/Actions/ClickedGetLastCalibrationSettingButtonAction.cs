/*
 * A Redux action with no payload; its type alone is the signal.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ClickedGetLastCalibrationSettingButtonAction: IAction
{
}
