/*
 * A Redux action carrying the path of the file chosen for import; the path may be null.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ImportFileSelectedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// 選択したインポートファイルのパス
    /// </summary>
    public string? SelectedFilePath { get; set; }

    #endregion
}
