/*
 * Two Redux actions, each carrying a single Message from the app's state models.
 */
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

/// <summary>
/// エラー発生時のActionです
/// </summary>
public class FailureDetectedAction: IAction
{
    /// <summary>
    /// エラーメッセージ
    /// </summary>
    public Message Message { get; set; }
}


/// <summary>
/// Has the same shape as the failure action; only its type tells a handler which case it is.
/// </summary>
public class ConfirmedResultedAction: IAction
{
    public Message Message { get; set; }
}
