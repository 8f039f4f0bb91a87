/*
 * A Redux action carrying the export target path and one flag for each settings group to save.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ExportButtonClickedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// May be null; each flag below chooses independently whether its group is written.
    /// </summary>
    public string? FilePath { get; set; }

    public bool DoesSaveSystemInformation { get; set; }

    public bool DoesSaveDeviceSetting { get; set; }

    public bool DoesExportCalibrationSetting { get; set; }

    public bool DoesSaveRoleSetting { get; set; }

    public bool DoesSaveStageAndNoTrackAreaSetting { get; set; }

    #endregion
}
