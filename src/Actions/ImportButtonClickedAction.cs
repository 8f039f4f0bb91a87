/*
 * A Redux action carrying only whether device settings should be imported.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ImportButtonClickedAction: IAction
{
    #region プロパティ

    public bool DoesImportDeviceSetting { get; set; }

    #endregion
}
