/*
 * Tells whether this program's window is the active one.
 */
namespace RoleSettingApp.Models.Middlewares;

public interface IWindowProcess
{
    bool IsAppActive();
}
