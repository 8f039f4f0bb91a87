/*
 * The context of an interaction request that the user confirms or not.
 */
namespace RoleSettingApp.Interactions;

public interface IConfirmContext : IContext
{
    bool Confirmed { get; set; }
}
