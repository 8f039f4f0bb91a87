/*
 * Opens a URI with the program the system gives it, such as a browser.
 */
namespace RoleSettingApp.Models.Middlewares;

public interface IExecuteProcess
{
    void StartProcess(string uri);
}
