/*
 * Saves and loads the four settings files and the import/export file.
 */
namespace RoleSettingApp.Models.Middlewares
{
    public interface IFileIO
    {
        void SaveSystemInformationToJson(SystemInformation systemInformation);

        void SaveDeviceSettingToJson(DeviceSetting deviceSetting, bool doesImportCalibrationSetting);

        void SaveRoleSettingToJson(RoleSetting roleSetting);

        void SaveStageAndNoTrackAreaSettingToJson(StageAndNoTrackAreaSetting calibrationSetting);

        void ExportConfigToJson(string outputPath, ImportExportConfig config);

        SystemInformation LoadSystemInformationFromJson();

        DeviceSetting LoadDeviceSettingFromJson(bool doesImportCalibrationSetting);

        RoleSetting LoadRoleSettingFromJson();

        StageAndNoTrackAreaSetting LoadStageAndNoTrackAreaSettingFromJson();

        ImportExportConfig LoadImportFileFromJson(string inputFilePath);
    }
}
