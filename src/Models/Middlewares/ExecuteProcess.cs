/*
 * Opens a URI through the operating system shell, so a web address starts in the default browser.
 */
using System.Diagnostics;

namespace RoleSettingApp.Models.Middlewares;

public class ExecuteProcess : IExecuteProcess
{
    public static ExecuteProcess Instance { get; } = new ();

    private ExecuteProcess()
    {
    }

    public void StartProcess(string uri)
    {
        ProcessStartInfo psi = new ProcessStartInfo(uri);
        // Shell execution is what lets a URL be handed to its associated program rather than run
        // as a file.
        psi.UseShellExecute = true;
        // The returned handle is disposed at once; the launched program is not waited on.
        using (Process.Start(psi))
        {
        }
    }
}
