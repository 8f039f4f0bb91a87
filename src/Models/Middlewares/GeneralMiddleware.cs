/*
 * Redux middleware that opens the device settings page in an external process when a
 * SettingPageLinkClickedAction is dispatched. Every action, handled or not, is then passed to next
 * so later middleware and reducers still see it.
 */
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System;
using System.Windows;

namespace RoleSettingApp.Models.Middlewares
{
    public class GeneralMiddleware
    {
        private IExecuteProcess _executeProcess;

        public GeneralMiddleware(IExecuteProcess executeProcess)
        {
            this._executeProcess = executeProcess;
        }

        /// <summary>
        /// 設定画面リンククリックイベント
        /// </summary>
        /// <param name="store">状態格納</param>
        /// <returns>ミドルウェア</returns>
        public Func<Dispatcher, Dispatcher> OpenSettingPageLinkMiddleware(IStore<State> store) => next => action =>
        {
            switch (action)
            {
                case SettingPageLinkClickedAction sp:
                    return SettingPageLinkClickedActionProc(next, action, sp);
                default:
                    break;
            }
            return next(action);
        };

        private IAction SettingPageLinkClickedActionProc(Dispatcher next,
                                                        IAction action,
                                                        SettingPageLinkClickedAction sp)
        {
            string url = (sp.IsSsl ? "https://" : "http://") + sp.IPv4Address + ":" + sp.Port;
            this._executeProcess.StartProcess(url);
            // The process is started before next runs, so the page opens even if later middleware
            // throws.
            return next(action);
        }
    }
}
