/*
 * A Redux action that carries a single flag for whether a setting is being edited.
 */
using Redux;

namespace RoleSettingApp.Actions
{
    public class SettingEditingChangedAction: IAction
    {
        #region プロパティ

        public bool IsEditing { get; set; }

        #endregion
    }
}
