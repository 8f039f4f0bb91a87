/*
 * Tracks the role row the user selected: ReduceRoleDetailSetting stores the Role carried by
 * RoleRowSelectedActions and, for every other action, returns a new RoleDetailSettingState built
 * from the current one.
 */
using RoleSettingApp.Actions;
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// RoleDetailSettingStateのストアに対するReducer群をまとめたクラス
    /// </summary>
    public class RoleDetailSettingReducer
    {
        /// <summary>
        /// singleton instance
        /// </summary>
        public static RoleDetailSettingReducer Instance { get; } = new RoleDetailSettingReducer();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private RoleDetailSettingReducer()
        {
        }
        
        /// <summary>
        /// RoleDetailSettingStateストアに対するReducer
        /// </summary>
        /// <param name="current">現在のRoleDetailSettingState</param>
        /// <param name="action">Redux.Catalogで定義されているactions</param>
        /// <returns>更新後のRoleDetailSettingState</returns>
        public RoleDetailSettingState ReduceRoleDetailSetting(RoleDetailSettingState current, IAction action)
        {
            // Unlike McoReducer, the fallback arm builds a new state instance even for unrelated
            // actions, so the returned reference differs from current after every dispatch.
            return action switch
            {
                RoleRowSelectedActions a
                    => ReduceRoleRowSelected(current, a.Value),
                _ => new RoleDetailSettingState(current)
            };
        }

        /// <summary>
        /// 指定されたロールをストアに登録する
        /// </summary>
        /// <param name="current">現在のRoleDetailSettingState</param>
        /// <param name="value">ロール</param>
        /// <returns>更新後のRoleDetailSettingState</returns>
        private RoleDetailSettingState ReduceRoleRowSelected(RoleDetailSettingState current, Role value)
        {
            // The Role is stored by reference without a copy, and a null value is stored as given.
            current.RoleRowSelected = value;
            return new RoleDetailSettingState(current);
        }
    }
}
