/*
 * The context of an interaction request.
 */
namespace RoleSettingApp.Interactions;

public interface IContext
{
}
