/*
 * What the composition adjustment moves: the frame or the subject.
 */
namespace RoleSettingApp.Models.States;

public enum Composition
{
    Frame,
    Subject
}
