/*
 * Builds the application's store: the root reducer, a new State, and the middlewares. App
 * registers the store it builds; tests build it the same way.
 */
using Redux;
using RoleSettingApp.Models.Reducers;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models
{
    public static class StoreFactory
    {
        /// <summary>
        /// Builds the store; the last middleware given is the outermost and sees an action first.
        /// </summary>
        public static IStore<State> Create(params Middleware<State>[] middlewares)
        {
            return new Store<State>(RootReducer.Instance.ReduceState, new State(), middlewares);
        }
    }
}
