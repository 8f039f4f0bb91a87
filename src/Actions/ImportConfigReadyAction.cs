/*
 * A Redux action carrying one flag for each settings group to import. All flags are false unless
 * set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ImportConfigReadyAction: IAction
{
    #region プロパティ

    /// <summary>
    /// These flags are independent, so any combination of groups, including none, can be requested.
    /// </summary>
    public bool DoesImportSystemInformation { get; set; }

    public bool DoesImportDeviceSetting { get; set; }

    public bool DoesImportCalibrationSetting { get; set; }

    public bool DoesImportRoleSetting { get; set; }

    public bool DoesImportStageAndNoTrackAreaSetting { get; set; }

    #endregion
}
