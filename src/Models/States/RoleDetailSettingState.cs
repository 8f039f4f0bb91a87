/*
 * Holds the role row selected for detail editing; the copy constructor shares that Role rather
 * than cloning it.
 */
namespace RoleSettingApp.Models.States;

public class RoleDetailSettingState
{
    public Role RoleRowSelected { get; set; } = new();

    public RoleDetailSettingState(){}
    public RoleDetailSettingState(RoleDetailSettingState value)
    {
        RoleRowSelected = value.RoleRowSelected;
    }
}
