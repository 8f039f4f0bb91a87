/*
 * Holds app-wide state: connection, import and message objects, export result, menu page and tab,
 * dialog and editing flags, FPS limit and the selected camera.
 */
namespace RoleSettingApp.Models.States
{
    public class ApplicationState
    {
        public RoleSettingApp.Models.States.SystemConnection SystemConnection { get; set; } = new();

        public RoleSettingApp.Models.States.ImportConfig ImportConfig { get; set; } = new();

        public RoleSettingApp.Models.States.Message Message { get; set; } = new();

        public bool DoesExportSuccess { get; set; } = false;

        /// <summary>
        /// Page numbering starts at 1.
        /// </summary>
        public int CurrentMonitoringMenuPage { get; set; } = 1;

        public RoleSettingApp.Models.States.MenuTab MenuTabSelected { get; set; }

        public bool IsSettingEditing { get; set; } = false;

        /// <summary>
        /// The only flag here that defaults to true.
        /// </summary>
        public bool IsDetectionVisualizationVisible { get; set; } = true;

        public bool IsCameraMeasurementDialogOpened { get; set; }

        public bool IsMeasuring { get; set; }

        public bool IsPoseDeviceInfoDialogOpened { get; set; }

        public bool IsFpsLimited { get; set; } = false;

        /// <summary>
        /// Stays null until a camera number is assigned.
        /// </summary>
        public int? SelectedCameraNo { get; set; }

        public bool IsSamePc { get; set; }
    }
}
