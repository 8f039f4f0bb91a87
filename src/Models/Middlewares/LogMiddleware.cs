/*
 * Two Redux middlewares that write action type names to the log. The first records every action,
 * and the second records only the main-window closing action, then shuts logging down before
 * passing the action on.
 */
using System;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using NLog;

namespace RoleSettingApp.Models.Middlewares
{
    public class LogMiddleware
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static Func<Dispatcher, Dispatcher> BeforeMiddlewareLogMiddleware(IStore<State> store)
        {
            return next => new Dispatcher(action =>
                      {
                          Logger.Info(action.GetType().Name);
                          return next(action);
                      });
        }

        public static Func<Dispatcher, Dispatcher> AfterMiddlewareLogMiddleware(IStore<State> store)
        {
            return next => new Dispatcher(action =>
                      {
                          if (action is not MainWindowClosingAction)
                              return next(action);

                          Logger.Info(action.GetType().Name);
                          // Runs before next(action), so the exit banner is written and logging
                          // shuts down before later middleware and reducers see the closing
                          // action.
                          LoggerManager.FinalizeLogger();

                          return next(action);
                      });
        }
    }
}
