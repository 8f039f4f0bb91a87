/*
 * Defines the contract for talking to the edge device over HTTP: fixed command paths, a Query that
 * renders a command and its parameters as the tail of a URL, connection settings, and abstract
 * read, send and delete operations that a concrete protocol implements. A caller sets Host,
 * PortNo, IsSsl and Http first; each operation then builds its address from them through
 * ToUrlString and returns a ControlResult or one of the typed result envelopes. Reads take a
 * CancellationToken, while sends and deletes do not.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares;

public abstract class EdgeBoxProtocol
{
    /// <summary>
    /// Paths are relative and carry no leading or trailing slash, because ToUrlString inserts the
    /// separators itself; nested paths such as the calibration camera ones extend their parent
    /// path.
    /// </summary>
    public static readonly string CamerasCommandPath = "device/cameras";
    public static readonly string PosesCommandPath = "device/poses";
    public static readonly string StartCommandPath = "mco/start";
    public static readonly string StopCommandPath = "mco/stop";
    public static readonly string StatusCommandPath = "mco/status";
    public static readonly string LicenseStatusCommandPath = "mco/license";
    public static readonly string VirtualCamerasCommandPath = "mco/virtual-cameras";
    public static readonly string ActiveRoleSetCommandPath = "mco/active-role-set";
    public static readonly string RoleSetsCommandPath = "mco/role-sets";
    public static readonly string RolesCommandPath = "mco/roles";
    public static readonly string McoSettingsCommandPath = "mco/settings";
    public static readonly string McoCamerasCommandPath = "mco/cameras";
    public static readonly string OverheadCamerasCommandPath = "mco/overhead-cameras";
    public static readonly string CalibrationCommandPath = "mco/calibration";
    public static readonly string CalibrationCameraCommandPath = "mco/calibration/cameras";
    public static readonly string CalibrationOverheadCameraCommandPath = "mco/calibration/overhead-cameras";
    public static readonly string VerificationCommandPath = "mco/verification";
    public static readonly string StageCommandPath = "mco/stage";
    public static readonly string NoTrackAreaCommandPath = "mco/no-track-area";
    public static readonly string NoTrackAreasCommandPath = "mco/no-track-areas";
    public static readonly string FieldOfViewCommandPath = "mco/field-of-view";
    public static readonly string DetectionObjectsCommandPath = "mco/detection-objects";
    public static readonly string TargetObjectsCommandPath = "mco/target-objects";
    public static readonly string VisualizationDetectionCommandPath = "mco/visualization/detection";

    /// <summary>
    /// Only one protocol kind is defined.
    /// </summary>
    public enum ProtocolType
    {
        WebView,
    }

    /// <summary>
    /// Holds a command path and optional parameters and renders them through ToString into the last
    /// segment of a request URL.
    /// </summary>
    public class Query
    {
        public string Command { get; set; }
        public IDictionary<string, string> Parameters { get; set; }

        public override string ToString()
        {
            // Each pair becomes key=value, with keys and values inserted as given, and pairs are
            // joined with & in the dictionary's enumeration order. Example: Parameters {id: 3,
            // mode: on} gives "id=3&mode=on". A null dictionary gives an empty string, and an
            // empty dictionary does too, because joining no items yields an empty string.
            var p = Parameters == null
                ? string.Empty
                : string.Join("&", Parameters
                    .Select(p => string.Join("=", new[] { p.Key, p.Value })).ToArray());

            // Without parameter text only the command is returned, so no dangling question mark
            // appears; otherwise the two are joined with ?, for example "mco/roles?id=3".
            return p == string.Empty
                ? Command
                : string.Join("?", new[] { Command, p });
        }
    }

    /// <summary>
    /// Connection settings are read on every URL build, so changing Host or PortNo redirects later
    /// requests without a new object; the factory relies on this when it reuses its instance.
    /// </summary>
    public string Host { get; set; }
    public HttpCommunication Http { get; set; }
    public bool IsSsl { get; set; }
    public uint PortNo { get; set; }

    protected static string GetScheme(bool isSSL)
    {
        return isSSL ? "https://" : "http://";
    }

    protected virtual string ToUrlString(Query q, string path)
    {
        return $"{GetScheme(IsSsl)}{Host}:{PortNo}/{path}/{q}";
    }

    /// <summary>
    /// Returns only scheme, host and port, with no path or trailing slash, as the root address of
    /// the device's own settings web page.
    /// </summary>
    protected virtual string ToSettingWebAppUrlString()
    {
        return $"{GetScheme(IsSsl)}{Host}:{PortNo}";
    }

    /// <summary>
    /// Raw command operations: the overload with content carries a request body, and DeleteCommand
    /// issues a removal; the concrete class chooses the HTTP method.
    /// </summary>
    public abstract Task<ControlResult> ExecuteCommand(Query query);
    public abstract Task<ControlResult> ExecuteCommand(Query query, System.Net.Http.HttpContent content);
    public abstract Task<ControlResult> DeleteCommand(Query query);
    /// <summary>
    /// Each read returns a typed envelope whose IsSuccess and StatusCode should be checked before
    /// its Value is used.
    /// </summary>
    public abstract Task<McoStatusResult> GetMcoStatus(CancellationToken token);
    public abstract Task<McoLicenseResult> GetMcoLicense(CancellationToken token);
    public abstract Task<CamerasResult> GetCameras(CancellationToken token);
    public abstract Task<PosesResult> GetPoses(CancellationToken token);
    public abstract Task<VirtualCamerasResult> GetVirtualCameras(CancellationToken token);
    public abstract Task<ActiveRoleSetResult> GetActiveRoleSet(CancellationToken token);
    public abstract Task<RoleSetsResult> GetRoleSets(CancellationToken token);
    public abstract Task<RolesResult> GetRoles(CancellationToken token);
    public abstract Task<McoSettingsResult> GetMcoSettings(CancellationToken token);
    public abstract Task<McoCamerasResult> GetMcoCameras(CancellationToken token);
    public abstract Task<OverheadCamerasResult> GetOverheadCameras(CancellationToken token);
    public abstract Task<CalibrationInfoResult> GetCalibration(CancellationToken token);
    public abstract Task<VerificationResult> GetVerification(CancellationToken token);
    public abstract Task<StageResult> GetStage(CancellationToken token);
    public abstract Task<NoTrackAreasResult> GetNoTrackAreas(CancellationToken token);
    public abstract Task<FieldOfViewResult> GetFieldOfView(CancellationToken token);
    public abstract Task<DetectionObjectsResult> GetDetectionObjects(CancellationToken token);
    public abstract Task<TargetObjectsResult> GetTargetObjects(CancellationToken token);
    public abstract Task<VisualizationDetectionResult> GetVisualizationDetection(CancellationToken token);
    /// <summary>
    /// Writes return a ControlResult; list overloads send a whole collection, while overloads
    /// taking an id and one item address a single entry.
    /// </summary>
    public abstract Task<ControlResult> SendStart();
    public abstract Task<ControlResult> SendStop();
    public abstract Task<ControlResult> SendActiveRoleSet(ActiveRoleSet value);
    public abstract Task<ControlResult> SendCameras(List<Camera> value);
    public abstract Task<ControlResult> SendVirtualCameras(List<VirtualCamera> value);
    public abstract Task<ControlResult> SendRoleSets(List<RoleSet> value);
    public abstract Task<ControlResult> SendRoles(List<Role> value);
    public abstract Task<ControlResult> SendMcoCameras(List<McoCamera> value);
    public abstract Task<ControlResult> SendOverheadCameras(List<Camera> value);
    public abstract Task<ControlResult> SendCameras(int id, Camera value);
    public abstract Task<ControlResult> SendNoTrackAreas(List<NoTrackArea> value);
    public abstract Task<ControlResult> SendVirtualCameras(int id, VirtualCamera value);
    public abstract Task<ControlResult> SendRoleSets(int id, RoleSet value);
    public abstract Task<ControlResult> SendRoles(int id, Role value);
    public abstract Task<ControlResult> SendMcoSettingsTallyLock(OnOff value);
    public abstract Task<ControlResult> SendMcoSettingsTallyLockMode(TallyLockMode value);
    public abstract Task<ControlResult> SendMcoSettingsRetargetPolicy(RetargetPolicy value);
    public abstract Task<ControlResult> SendMcoCameras(int id, McoCamera value);
    public abstract Task<ControlResult> SendOverheadCameras(int id, Camera value);
    public abstract Task<ControlResult> SendCalibration(Calibration value);
    public abstract Task<ControlResult> SendStage(Stage value);
    public abstract Task<ControlResult> SendNoTrackArea(int id, NoTrackArea value);
    public abstract Task<ControlResult> SendExecuteCalibration(int distance, int floorMarkerId, FlipMode flipMode);
    public abstract Task<ControlResult> SendCameraMarkerPoint(int cameraId, int markerId);
    public abstract Task<ControlResult> SendOverheadCameraMarkerPoint(int cameraId, int markerId);
    /// <summary>
    /// The value is taken as object, so the concrete class decides how to serialize it.
    /// </summary>
    public abstract Task<ControlResult> SendRoleParam(int roleId, object value);
    public abstract Task<ControlResult> SendCameraParam(int cameraId, object value);
    /// <summary>
    /// Each delete addresses one entry by its id.
    /// </summary>
    public abstract Task<ControlResult> DeleteCameras(int id);
    public abstract Task<ControlResult> DeleteVirtualCameras(int id);
    public abstract Task<ControlResult> DeleteRoleSets(int id);
    public abstract Task<ControlResult> DeleteRoles(int id);
    public abstract Task<ControlResult> DeleteMcoCameras(int id);
    public abstract Task<ControlResult> DeleteOverheadCameras(int id);
}
