/*
 * A Redux action carrying the Composition chosen when the adjustment method changes.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;


public class CompositionAdjustmentMethodChangedAction: IAction
{
    /// <summary>
    /// Composition data
    /// </summary>
    public required Composition Composition { get; set; }
}
