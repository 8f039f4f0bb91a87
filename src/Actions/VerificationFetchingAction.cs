/*
 * Asks the EdgeBox for the prerequisite verification.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class VerificationFetchingAction : IAction
{
}
