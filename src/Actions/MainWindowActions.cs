/*
 * Payload-free window load and close signals; closing also implements IWindowClosingAction.
 */
using Redux;

namespace RoleSettingApp.Actions
{
    #region MainWindow
    public class MainWindowLoadedAction : IAction { }
    public class MainWindowClosingAction : IWindowClosingAction, IAction { }
    #endregion
}
