/*
 * Tells that the prerequisite verification could not be read.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class VerificationFetchFailedAction : IAction
{
}
