/*
 * The state of a camera function in progress, such as power-on.
 */
namespace RoleSettingApp.Models.States;

public enum FunctionRunningState
{
    Completed,
    Executing,
    CompletedFailure
}
