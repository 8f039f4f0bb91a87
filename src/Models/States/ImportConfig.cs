/*
 * Extends ImportExportConfig with a nullable import status, null until set.
 */
using RoleSettingApp.Models.Middlewares;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

public class ImportConfig : ImportExportConfig
{
    public ImportStatus? Status { get; set; }
}
