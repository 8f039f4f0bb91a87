/*
 * Translates between the app's state models and the edge box's HTTP JSON API. Each public Get
 * method fetches one resource path and parses the body, returning a typed result that carries the
 * HTTP status code, a flag and any device error message. The flag means the body was read and
 * parsed. A device-reported error still sets it and arrives as a ResponseMessage, and only
 * transport failures or parse exceptions clear it. Each Send or Delete method builds a command
 * path from a base path and an optional id, serializes a model into a JSON body through a
 * Convert*Content helper, and goes through ExecuteCommand or DeleteCommand. The private Create*,
 * Convert* and ValueOrDefault helpers do the mapping in both directions: upper-case wire strings
 * become enums (unknown strings fall back to a fixed default), and nullable wire objects become
 * models.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using NLog;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares
{
    /// <summary>
    /// Concrete EdgeBoxProtocol for the edge box's JSON-over-HTTP API. It holds no per-instance
    /// state apart from what the base class supplies (Http, ToUrlString and the *CommandPath
    /// members), so concurrent calls share only that base state.
    /// </summary>
    public class Webview : EdgeBoxProtocol
    {
        /// <summary>
        /// Passed to ToUrlString together with every query, so all requests built in this class use
        /// the same protocol marker.
        /// </summary>
        private const string WvHttpProtocol = "-wvedge-";
        private const string MediaType = "application/json";
        /// <summary>
        /// An expression-bodied property, so each access returns a new JsonSerializerOptions with
        /// default settings: case-sensitive property names and null values written out. It is not a
        /// cached instance.
        /// </summary>
        private static JsonSerializerOptions JsonOptions => new();
        /// <summary>
        /// One static NLog logger for the class. The parse catch blocks below log the exception
        /// here and then return a failure or partially filled result instead of rethrowing.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // command
        public override async Task<ControlResult> ExecuteCommand(Query query)
        {
            // Fetches the command URL without a body. The response is disposed when the method
            // returns. Outcomes: on a non-success HTTP status the flag is false. If the body
            // parses but is not exactly Code "200" with Message "Success.", the flag is true and
            // the device's code and message are returned. If the body cannot be parsed, the
            // exception is logged and the flag is false. Otherwise the flag is true with no
            // message.
            using var fr = await Http.Fetch(ToUrlString(query, WvHttpProtocol));
            // Preset as a failure so that the early return below still reports the HTTP status
            // code to the caller.
            var result = new ControlResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                // Commands use the stricter check. A body must positively confirm success, so an
                // empty JSON object {} counts as an inner error here, while the status check used
                // by the Get methods would treat it as no error.
                var (isInnerError, errorResult) = IsCommandInnerError(await fr.GetString());
                if (isInnerError)
                {
                    // The flag stays true because the exchange itself worked; callers must look at
                    // the attached ResponseMessage to tell a device rejection from a plain
                    // success.
                    return new ControlResult(true, fr.StatusCode, errorResult);
                }
                result = new ControlResult(true, fr.StatusCode);
            }
            catch (Exception exception)
            {
                // A body that is not JSON, is a JSON array, or deserializes to null makes
                // IsCommandInnerError throw. It ends here with the flag false and the same status
                // code.
                Logger.Error(exception);
                result = new ControlResult(false, fr.StatusCode);
            }

            return result;
        }

        public override async Task<ControlResult> ExecuteCommand(Query query, HttpContent content)
        {
            // Identical flow to the body-less overload, but the supplied HttpContent is sent with
            // the fetch. Every Send* method below that carries data goes through this overload.
            using var fr = await Http.Fetch(ToUrlString(query, WvHttpProtocol), content);
            var result = new ControlResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var (isInnerError, errorResult) = IsCommandInnerError(await fr.GetString());
                if (isInnerError)
                {
                    return new ControlResult(true, fr.StatusCode, errorResult);
                }
                result = new ControlResult(true, fr.StatusCode);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                result = new ControlResult(false, fr.StatusCode);
            }

            return result;
        }

        public override async Task<ControlResult> DeleteCommand(Query query)
        {
            // Same interpretation as ExecuteCommand, but the request goes through Http.Delete. A
            // delete is only reported as clean when the device answers Code "200" and Message
            // "Success.".
            using var fr = await Http.Delete(ToUrlString(query, WvHttpProtocol));
            var result = new ControlResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var (isInnerError, errorResult) = IsCommandInnerError(await fr.GetString());
                if (isInnerError)
                {
                    return new ControlResult(true, fr.StatusCode, errorResult);
                }
                result = new ControlResult(true, fr.StatusCode);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                result = new ControlResult(false, fr.StatusCode);
            }

            return result;
        }

        public override async Task<McoStatusResult> GetMcoStatus(CancellationToken token)
        {
            // Reads the machine status from StatusCommandPath. The cancellation token is passed to
            // the fetch only; parsing is not cancellable.
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = StatusCommandPath }, WvHttpProtocol), token);
            // Default result with empty message and empty status, returned as-is on a non-success
            // HTTP status.
            var result = new McoStatusResult(false, fr.StatusCode, new(), new());
            if (!fr.IsSuccess)
            {
                return result;
            }

            // Only the first API-Version header value is considered. An absent or empty header
            // counts as no mismatch, while any other value than exactly "2.0" counts as a
            // mismatch. For example, "1.0" gives true, "2.0" gives false, and a missing header
            // gives false.
            var apiVersion = fr.GetHeaders("API-Version").FirstOrDefault();
            var isApiVersionMismatch = !string.IsNullOrEmpty(apiVersion) && apiVersion != "2.0";
            // Rebuilt here so that every later exit, including the catch path, carries the
            // mismatch flag even when parsing fails.
            result = new McoStatusResult(false, fr.StatusCode, new(), new(), isApiVersionMismatch);

            try
            {
                var body = await fr.GetString();
                // Status and setting responses count as errors when the body has a non-empty code
                // or message. Normal payloads lack both fields, and System.Text.Json ignores the
                // other, unknown properties.
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new McoStatusResult(true, fr.StatusCode, errorResult, new(), isApiVersionMismatch);
                }

                // The null-forgiving operator only silences the compiler. A literal null body
                // reaches CreateMcoStatus, which turns null into a default McoStatus.
                var statusValue = JsonSerializer.Deserialize<McoStatusValue>(body);
                result = new McoStatusResult(true, fr.StatusCode, new(), CreateMcoStatus(statusValue!), isApiVersionMismatch);
            }
            catch (Exception exception)
            {
                // On an exception the result built at the mismatch check is kept: flag false,
                // empty status, and the API-version flag preserved.
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<McoLicenseResult> GetMcoLicense(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = LicenseStatusCommandPath }, WvHttpProtocol), token);

            // エラー時
            var emptyLicense = new LicenseStatus
            {
                LicenseStatusType = LicenseStatusType.NotRegistered,
                LicenseModelType = LicenseModelType.None,
                FeatureType = FeatureType.None,
                LicenseStartDate = null,
                LicenseEndDate = null,
            };
            // The same not-registered license object backs both the HTTP failure result and the
            // inner-error result, so callers always receive a non-null LicenseStatus.
            var result = new McoLicenseResult(false, fr.StatusCode, new(), emptyLicense);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new McoLicenseResult(true, fr.StatusCode, errorResult, emptyLicense);
                }

                // A null deserialization is replaced by an empty McoLicenseValue. The converter
                // then yields NotRegistered, None, None and null dates, matching emptyLicense.
                var licenseValue = JsonSerializer.Deserialize<McoLicenseValue>(body) ?? new McoLicenseValue();
                var licenseStatus = ConvertMcoLicenseValueToLicenseStatus(licenseValue);
                
                result = new McoLicenseResult(
                    true, fr.StatusCode,
                    new ResponseMessage(),
                    licenseStatus
                );
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<ActiveRoleSetResult> GetActiveRoleSet(CancellationToken token)
        {
            // Reads which role set is active. On failure paths the id is either left at the result
            // type's default or set explicitly to 0 on an inner error.
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = ActiveRoleSetCommandPath }, WvHttpProtocol), token);
            var result = new ActiveRoleSetResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    // Reports id 0 when the device returns an error body, so callers cannot read a
                    // real active role set id from an error result.
                    return new ActiveRoleSetResult(true, fr.StatusCode, errorResult, 0);
                }
                var activeRoleSetValue = JsonSerializer.Deserialize<ActiveRoleSetValue>(body);

                // A body that deserializes to null makes the Id access throw. That is caught
                // below, leaving the failure result from before the try.
                result = new ActiveRoleSetResult(
                    true, fr.StatusCode,
                    null,
                    activeRoleSetValue!.Id
                );
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }            
            return result;
        }

        public override async Task<CamerasResult> GetCameras(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = CamerasCommandPath }, WvHttpProtocol), token);
            // Both the message and the camera list are null on failure, unlike GetPoses, which
            // uses empty instances.
            var result = new CamerasResult(false, fr.StatusCode, null, null);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new CamerasResult(true, fr.StatusCode, errorResult, null);
                }

                var camerasValue = JsonSerializer.Deserialize<GetCamerasValue>(body);
                // A missing body object or a missing cameras array both give an empty list rather
                // than null, so a successful result always has a list.
                var cameras = camerasValue?.Cameras?.Select(CreateCamera).ToList() ?? [];
                result = new CamerasResult(true, fr.StatusCode, null, cameras);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<PosesResult> GetPoses(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = PosesCommandPath }, WvHttpProtocol), token);
            // Failure results already hold an empty ResponseMessage and an empty list, so callers
            // never see null here.
            var result = new PosesResult(false, fr.StatusCode, new ResponseMessage(), []);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new PosesResult(true, fr.StatusCode, errorResult, []);
                }

                var posesValue = JsonSerializer.Deserialize<GetPosesValue>(body);
                // Each wire pose goes through CreatePose. A null poses array gives an empty list.
                var poses = posesValue?.Poses?.Select(CreatePose).ToList() ?? [];
                result = new PosesResult(true, fr.StatusCode, new ResponseMessage(), poses);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<VirtualCamerasResult> GetVirtualCameras(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = VirtualCamerasCommandPath }, WvHttpProtocol), token);
            var result = new VirtualCamerasResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new VirtualCamerasResult(true, fr.StatusCode, errorResult, null);
                }

                var virtualCamerasValue = JsonSerializer.Deserialize<VirtualCamerasValue>(body);
                // Unlike GetCameras, a missing virtual_cameras array is not defaulted. Select
                // throws, the exception is logged, and the pre-try failure result is returned.
                var virtualCameras = new List<VirtualCamera>(virtualCamerasValue!.VirtualCameras.Select(CreateVirtualCamera));
                result = new VirtualCamerasResult(true, fr.StatusCode, null, virtualCameras);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<RoleSetsResult> GetRoleSets(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = RoleSetsCommandPath }, WvHttpProtocol), token);
            var result = new RoleSetsResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new RoleSetsResult(true, fr.StatusCode, errorResult, null);
                }

                var roleSetValue = JsonSerializer.Deserialize<RoleSetValue>(body);
                // Each RoleSets entry is mapped by CreateRoleSet. A missing list throws inside the
                // try and returns the failure result.
                var roleSets = new List<RoleSet>(roleSetValue!.RoleSets.Select(CreateRoleSet));
                result = new RoleSetsResult(true, fr.StatusCode, null, roleSets);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<RolesResult> GetRoles(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = RolesCommandPath }, WvHttpProtocol), token);
            var result = new RolesResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new RolesResult(true, fr.StatusCode, errorResult, null);
                }

                var roleValue = JsonSerializer.Deserialize<RoleValue>(body);
                // Roles are mapped one by one by CreateRole. An absent roles array throws and is
                // caught, as for role sets.
                var roles = new List<Role>(roleValue!.Roles.Select(CreateRole));
                result = new RolesResult(true, fr.StatusCode, null, roles);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<OverheadCamerasResult> GetOverheadCameras(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = OverheadCamerasCommandPath }, WvHttpProtocol), token);
            var result = new OverheadCamerasResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new OverheadCamerasResult(true, fr.StatusCode, errorResult, null);
                }

                // Overhead cameras share the GetCamerasValue wire shape and the CreateCamera
                // mapping with regular cameras. Only the path and the result type differ.
                var camerasValue = JsonSerializer.Deserialize<GetCamerasValue>(body);
                var cameras = camerasValue?.Cameras?.Select(CreateCamera).ToList() ?? [];
                result = new OverheadCamerasResult(true, fr.StatusCode, null, cameras);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<McoSettingsResult> GetMcoSettings(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = McoSettingsCommandPath }, WvHttpProtocol), token);
            var result = new McoSettingsResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new McoSettingsResult(true, fr.StatusCode, errorResult, null);
                }
                var mcoSettingsValue = JsonSerializer.Deserialize<McoSettingsValue>(body);
                // TallyLock is On only for the exact, case-sensitive string "ON", so "on", null or
                // a missing field all give Off. An unrecognized or missing TallyLockMode falls
                // back to SystemTallyLockModeDefaults.DefaultValue. Missing retarget-policy flags
                // default to SubjectOrderChange false and StageEntry true.
                var mcoSettings = new McoSettings
                {
                    TallyLock = mcoSettingsValue?.TallyLock == "ON" ? OnOff.On : OnOff.Off,
                    TallyLockMode = ConvertStringToTallyLockMode(mcoSettingsValue?.TallyLockMode) ?? SystemTallyLockModeDefaults.DefaultValue,
                    RetargetPolicy = new RetargetPolicy
                    {
                        SubjectOrderChange = mcoSettingsValue?.RetargetPolicy?.SubjectOrderChange ?? false,
                        StageEntry = mcoSettingsValue?.RetargetPolicy?.StageEntry ?? true,
                    }
                };

                result = new McoSettingsResult(true, fr.StatusCode, null, mcoSettings);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<McoCamerasResult> GetMcoCameras(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = McoCamerasCommandPath }, WvHttpProtocol), token);
            var result = new McoCamerasResult(false, fr.StatusCode);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new McoCamerasResult(true, fr.StatusCode, errorResult, null);
                }

                var mcoCamerasValue = JsonSerializer.Deserialize<GetMcoCamerasValue>(body);
                // MCO cameras map camera_id and the ON/OFF auto-control string through
                // CreateMcoCamera. A missing cameras array throws and is caught.
                var mcoCameras = new List<McoCamera>(mcoCamerasValue!.Cameras.Select(CreateMcoCamera));
                result = new McoCamerasResult(true, fr.StatusCode, null, mcoCameras);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<CalibrationInfoResult> GetCalibration(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = CalibrationCommandPath }, WvHttpProtocol), token);

            // The empty Calibration is shared by the failure result and the inner-error result, so
            // both expose a non-null object.
            var calibration = new Calibration();
            var result = new CalibrationInfoResult(false, fr.StatusCode, new ResponseMessage(), calibration);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new CalibrationInfoResult(true, fr.StatusCode, errorResult, calibration);
                }

                // A null body becomes an empty CalibrationValue. CreateCalibration then yields an
                // empty marker list, null camera lists and FlipMode Auto.
                var calibrationValue = JsonSerializer.Deserialize<CalibrationValue>(body) ?? new CalibrationValue();
                result = new CalibrationInfoResult(
                    true, fr.StatusCode,
                    new ResponseMessage(), 
                    CreateCalibration(calibrationValue)
                );
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<VerificationResult> GetVerification(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = VerificationCommandPath }, WvHttpProtocol), token);

            // Both message and verification start as empty instances, so every exit path returns
            // non-null members.
            var result = new VerificationResult(false, fr.StatusCode, new(), new());
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new VerificationResult(true, fr.StatusCode, errorResult, new());
                }

                var getVerification = JsonSerializer.Deserialize<GetVerificationValue>(body);
                // The verification items sit one level down, under the response's Verification
                // property. A missing wrapper or a missing inner object becomes an empty
                // VerificationValue and so an empty item list.
                var verificationValue = getVerification?.Verification ?? new VerificationValue();
                result = new VerificationResult(
                    true, fr.StatusCode,
                    new(),
                    CreateVerification(verificationValue)
                );
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<StageResult> GetStage(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = StageCommandPath }, WvHttpProtocol), token);

            // Empty Stage instance shared by the failure result and the error result.
            var stage = new Stage();
            var result = new StageResult(false, fr.StatusCode, new(), stage);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new StageResult(true, fr.StatusCode, errorResult, stage);
                }

                // A null body becomes an empty StageValue, so the model gets whatever defaults
                // StageValue's properties have.
                var stageValue = JsonSerializer.Deserialize<StageValue>(body) ?? new StageValue();
                result = new StageResult(
                    true, fr.StatusCode, new(),
                    new()
                    {
                        Width = stageValue.Width,
                        Height = stageValue.Height,
                        HorizontalOffset = stageValue.HorizontalOffset,
                        VerticalOffset = stageValue.VerticalOffset,
                    });
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<NoTrackAreasResult> GetNoTrackAreas(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = NoTrackAreasCommandPath }, WvHttpProtocol), token);
            // An empty list reused for failure, for an error body and for a null body.
            var noTrackAreas = new List<NoTrackArea>();
            var result = new NoTrackAreasResult(false, fr.StatusCode, new ResponseMessage(), noTrackAreas);

            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new NoTrackAreasResult(true, fr.StatusCode, errorResult, noTrackAreas);
                }

                var noTrackAreasValue = JsonSerializer.Deserialize<NoTrackAreasValue>(body);
                // A null body keeps the shared empty list. A non-null body whose no-track-area
                // array is missing makes Select throw, and the exception is caught below.
                var noTrackAreasTmp = noTrackAreasValue == null ? noTrackAreas : new List<NoTrackArea>(noTrackAreasValue.NoTrackAreas.Select(CreateNoTrackArea));

                result = new NoTrackAreasResult(
                    true, fr.StatusCode,
                    new ResponseMessage(),
                    noTrackAreasTmp
                );

            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<FieldOfViewResult> GetFieldOfView(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = FieldOfViewCommandPath }, WvHttpProtocol), token);
            var fieldOfView = new List<FieldOfView>();
            var result = new FieldOfViewResult(false, fr.StatusCode, new ResponseMessage(), fieldOfView);

            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new FieldOfViewResult(true, fr.StatusCode, errorResult, fieldOfView);
                }

                var fieldOfViewValue = JsonSerializer.Deserialize<FieldOfViewValue>(body);
                // The field-of-view wire object already holds model-typed camera entries, so they
                // are passed through without conversion. Null falls back to the empty list.
                var fieldOfViewTmp = fieldOfViewValue?.Cameras ?? fieldOfView;

                result = new FieldOfViewResult(true, fr.StatusCode, new ResponseMessage(), fieldOfViewTmp);

            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<DetectionObjectsResult> GetDetectionObjects(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = DetectionObjectsCommandPath }, WvHttpProtocol), token);
            var detectionObjects = new List<DetectionObject>();
            var result = new DetectionObjectsResult(false, fr.StatusCode, new ResponseMessage(), detectionObjects);

            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new DetectionObjectsResult(true, fr.StatusCode, errorResult, detectionObjects);
                }
                var detectionObjectsValue = JsonSerializer.Deserialize<DetectionObjectsValue>(body);
                // Detection objects are deserialized straight into the model type, so no mapping
                // step is applied here.
                var detectionObjectsTmp = detectionObjectsValue?.DetectionObjects ?? detectionObjects;

                result = new DetectionObjectsResult(true, fr.StatusCode, new ResponseMessage(), detectionObjectsTmp);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<TargetObjectsResult> GetTargetObjects(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = TargetObjectsCommandPath }, WvHttpProtocol), token);
            var targetObjects = new List<TargetObject>();
            var result = new TargetObjectsResult(false, fr.StatusCode, new ResponseMessage(), targetObjects);

            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new TargetObjectsResult(true, fr.StatusCode, errorResult, targetObjects);
                }
                var targetObjectsValue = JsonSerializer.Deserialize<TargetObjectsValue>(body);
                // Same pass-through as detection objects. A null body or a missing list gives the
                // empty list created above.
                var targetObjectsTmp = targetObjectsValue?.TargetObjects ?? targetObjects;

                result = new TargetObjectsResult(true, fr.StatusCode, new ResponseMessage(), targetObjectsTmp);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<VisualizationDetectionResult> GetVisualizationDetection(CancellationToken token)
        {
            using var fr = await Http.Fetch(ToUrlString(new Query { Command = VisualizationDetectionCommandPath }, WvHttpProtocol), token);
            var visualizationDetections = new List<VisualizationDetection>();
            var result = new VisualizationDetectionResult(false, fr.StatusCode, new ResponseMessage(), visualizationDetections);
            if (!fr.IsSuccess)
            {
                return result;
            }

            try
            {
                var body = await fr.GetString();
                var (isInnerError, errorResult) = IsStatusAndSettingInnerError(body);
                if (isInnerError)
                {
                    return new VisualizationDetectionResult(true, fr.StatusCode, errorResult, visualizationDetections);
                }
                var visualizationDetectionValue = JsonSerializer.Deserialize<VisualizationDetectionValue>(body);
                // Each detection goes through CreateVisualizationDetection, which zero-fills
                // missing boxes and scores. Only a null detections array, or a null body, yields
                // the empty list.
                var visualizationDetectionsTmp = visualizationDetectionValue?.Detections == null
                    ? visualizationDetections
                    : new List<VisualizationDetection>(visualizationDetectionValue.Detections.Select(CreateVisualizationDetection));

                result = new VisualizationDetectionResult(true, fr.StatusCode, new ResponseMessage(), visualizationDetectionsTmp);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

            return result;
        }

        public override async Task<ControlResult> SendStart()
        {
            // Start and Stop send no body and rely only on the command check for success.
            return await ExecuteCommand(new Query { Command = StartCommandPath });
        }

        public override async Task<ControlResult> SendStop()
        {
            return await ExecuteCommand(new Query { Command = StopCommandPath });
        }

        public override async Task<ControlResult> SendActiveRoleSet(ActiveRoleSet value)
        {
            // Posts {"id": n} built from the ActiveRoleSet model. A null argument gives null
            // content.
            return await ExecuteCommand(new Query { Command = ActiveRoleSetCommandPath }, ConvertActiveRoleSetContent(value));
        }

        public override async Task<ControlResult> SendCameras(List<Camera> value)
        {
            // The list overloads post the whole collection to the base path, while the (id, value)
            // overloads below post one item to "{path}/{id}". For example, SendCameras(3, cam)
            // targets CamerasCommandPath + "/3".
            return await ExecuteCommand(new Query { Command = CamerasCommandPath }, ConvertCameraContent(value));
        }

        public override async Task<ControlResult> SendVirtualCameras(List<VirtualCamera> value)
        {
            return await ExecuteCommand(new Query { Command = VirtualCamerasCommandPath }, ConvertVirtualCameraContent(value));
        }

        public override async Task<ControlResult> SendRoleSets(List<RoleSet> value)
        {
            return await ExecuteCommand(new Query { Command = RoleSetsCommandPath }, ConvertRoleSetsContent(value));
        }

        public override async Task<ControlResult> SendRoles(List<Role> value)
        {
            return await ExecuteCommand(new Query { Command = RolesCommandPath }, ConvertRolesContent(value));
        }

        public override async Task<ControlResult> SendMcoCameras(List<McoCamera> value)
        {
            return await ExecuteCommand(new Query { Command = McoCamerasCommandPath }, ConvertMcoCamerasContent(value));
        }

        public override async Task<ControlResult> SendOverheadCameras(List<Camera> value)
        {
            return await ExecuteCommand(new Query { Command = OverheadCamerasCommandPath }, ConvertOverheadCamerasContent(value));
        }

        public override async Task<ControlResult> SendNoTrackAreas(List<NoTrackArea> value)
        {
            // A null list still sends an empty string body rather than null content; see
            // ConvertNoTrackAreasContent.
            return await ExecuteCommand(new Query { Command = NoTrackAreasCommandPath }, ConvertNoTrackAreasContent(value));
        }

        public override async Task<ControlResult> SendCameras(int id, Camera value)
        {
            return await ExecuteCommand(new Query { Command = $"{CamerasCommandPath}/{id}" }, ConvertCameraContent(value));
        }

        public override async Task<ControlResult> SendVirtualCameras(int id, VirtualCamera value)
        {
            return await ExecuteCommand(new Query { Command = $"{VirtualCamerasCommandPath}/{id}" }, ConvertVirtualCameraContent(value));
        }

        public override async Task<ControlResult> SendRoleSets(int id, RoleSet value)
        {
            return await ExecuteCommand(new Query { Command = $"{RoleSetsCommandPath}/{id}" }, ConvertRoleSetsContent(value));
        }

        public override async Task<ControlResult> SendRoles(int id, Role value)
        {
            return await ExecuteCommand(new Query { Command = $"{RolesCommandPath}/{id}" }, ConvertRolesContent(value));
        }

        public override async Task<ControlResult> SendMcoSettingsTallyLock(OnOff value)
        {
            // The three MCO settings senders all post to the same McoSettingsCommandPath, each
            // with a body holding only one field: tally lock, tally lock mode, or retarget policy.
            return await ExecuteCommand(new Query { Command = McoSettingsCommandPath }, ConvertMcoSettingsTallyLockContent(value));
        }

        public override async Task<ControlResult> SendMcoSettingsTallyLockMode(TallyLockMode value)
        {
            return await ExecuteCommand(new Query { Command = McoSettingsCommandPath }, ConvertMcoSettingsTallyLockModeContent(value));
        }

        public override async Task<ControlResult> SendMcoSettingsRetargetPolicy(RetargetPolicy value)
        {
            return await ExecuteCommand(new Query { Command = McoSettingsCommandPath }, ConvertMcoSettingsRetargetPolicyContent(value));
        }

        public override async Task<ControlResult> SendMcoCameras(int id, McoCamera value)
        {
            return await ExecuteCommand(new Query { Command = $"{McoCamerasCommandPath}/{id}" }, ConvertMcoCamerasContent(value));
        }

        public override async Task<ControlResult> SendOverheadCameras(int id, Camera value)
        {
            return await ExecuteCommand(new Query { Command = $"{OverheadCamerasCommandPath}/{id}" }, ConvertOverheadCamerasContent(value));
        }

        public override async Task<ControlResult> SendCalibration(Calibration value)
        {
            // The same calibration path serves two purposes. Here a full Calibration is sent with
            // Action "RESTORE", while SendExecuteCalibration sends only the parameters with Action
            // "EXECUTE".
            return await ExecuteCommand(new Query { Command = CalibrationCommandPath }, ConvertCalibrationContent(value));
        }

        public override async Task<ControlResult> SendStage(Stage value)
        {
            return await ExecuteCommand(new Query { Command = StageCommandPath }, ConvertStageContent(value));
        }

        public override async Task<ControlResult> SendNoTrackArea(int id, NoTrackArea value)
        {
            // Uses NoTrackAreaCommandPath (singular), which is separate from the
            // NoTrackAreasCommandPath used for the whole list.
            return await ExecuteCommand(new Query { Command = $"{NoTrackAreaCommandPath}/{id}" }, ConvertNoTrackAreaContent(value));
        }

        public override async Task<ControlResult> SendExecuteCalibration(int distance, int floorMarkerId, FlipMode flipMode)
        {
            return await ExecuteCommand(new Query { Command = CalibrationCommandPath }, ConvertCalibrationContent(distance, floorMarkerId, flipMode));
        }

        public override async Task<ControlResult> SendCameraMarkerPoint(int cameraId, int markerId)
        {
            // The marker id appears twice, once in the path
            // "{CalibrationCameraCommandPath}/{cameraId}/{markerId}" and once as the body's id
            // next to Action "EXECUTE".
            return await ExecuteCommand(new Query { Command = $"{CalibrationCameraCommandPath}/{cameraId}/{markerId}" }, ConvertMarkerPointContent(markerId));
        }

        public override async Task<ControlResult> SendOverheadCameraMarkerPoint(int cameraId, int markerId)
        {
            return await ExecuteCommand(new Query { Command = $"{CalibrationOverheadCameraCommandPath}/{cameraId}/{markerId}" }, ConvertMarkerPointContent(markerId));
        }

        public override async Task<ControlResult> SendRoleParam(int roleId, dynamic value)
        {
            // Sends an arbitrary object to "{RolesCommandPath}/{roleId}". ConvertContent drops
            // null properties, so only the members that are set appear in the JSON.
            return await ExecuteCommand(new Query { Command = $"{RolesCommandPath}/{roleId}" }, ConvertContent(value));
        }

        public override async Task<ControlResult> SendCameraParam(int cameraId, dynamic value)
        {
            return await ExecuteCommand(new Query { Command = $"{CamerasCommandPath}/{cameraId}" }, ConvertContent(value));
        }

        public override async Task<ControlResult> DeleteCameras(int id)
        {
            // All deletes target "{path}/{id}" with no body and share DeleteCommand's result
            // interpretation.
            return await DeleteCommand(new Query { Command = $"{CamerasCommandPath}/{id}" });
        }

        public override async Task<ControlResult> DeleteVirtualCameras(int id)
        {
            return await DeleteCommand(new Query { Command = $"{VirtualCamerasCommandPath}/{id}" });
        }

        public override async Task<ControlResult> DeleteRoleSets(int id)
        {
            return await DeleteCommand(new Query { Command = $"{RoleSetsCommandPath}/{id}" });
        }

        public override async Task<ControlResult> DeleteRoles(int id)
        {
            return await DeleteCommand(new Query { Command = $"{RolesCommandPath}/{id}" });
        }

        public override async Task<ControlResult> DeleteMcoCameras(int id)
        {
            return await DeleteCommand(new Query { Command = $"{McoCamerasCommandPath}/{id}" });
        }

        public override async Task<ControlResult> DeleteOverheadCameras(int id)
        {
            return await DeleteCommand(new Query { Command = $"{OverheadCamerasCommandPath}/{id}" });
        }

        public HttpContent? ConvertCameraContent(List<Camera>? item)
        {
            // Null input gives null content. Otherwise every camera goes through
            // CreatePostCameraValue inside a PostCamera wrapper, serialized with the default
            // options, so null members are written as JSON null.
            if (item is null) { return null; }
            var value = JsonSerializer.Serialize(new PostCamera
            {
                Cameras = new(item.Select(CreatePostCameraValue))
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertVirtualCameraContent(List<VirtualCamera>? item)
        {
            if (item is null) { return null; }
            // Wraps the mapped virtual cameras in the same VirtualCamerasValue type used for
            // reading, so the posted shape mirrors the GET response.
            var value = JsonSerializer.Serialize(new VirtualCamerasValue()
            {
                VirtualCameras = [.. item.Select(CreateVirtualCameraDetailValue)]
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertRolesContent(List<Role>? item)
        {
            if (item is null) { return null; }
            var value = JsonSerializer.Serialize(new RoleValue()
            {
                Roles = [.. item.Select(CreateRoleValue)],
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertMcoCamerasContent(List<McoCamera>? item)
        {
            if (item is null) { return null; }
            // MCO cameras post only the camera id and the ON/OFF auto-control string for each
            // entry.
            var value = JsonSerializer.Serialize(new PostMcoCamera
            {
                Cameras = new(item.Select(CreatePostMcoCameraValue))
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertOverheadCamerasContent(List<Camera>? item)
        {
            if (item is null) { return null; }
            // Same body as ConvertCameraContent for a list. Overhead and regular cameras share the
            // PostCamera wire shape.
            var value = JsonSerializer.Serialize(new PostCamera
            {
                Cameras = new(item.Select(CreatePostCameraValue))
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent ConvertNoTrackAreasContent(List<NoTrackArea>? item)
        {
            // Null input yields an empty StringContent, which carries StringContent's default
            // text/plain media type, not application/json.
            if (item is null) { return new StringContent(string.Empty); }
            var value = JsonSerializer.Serialize(new NoTrackAreasValue()
            {
                NoTrackAreas = [.. item.Select(CreateNoTrackArea)]
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertCameraContent(Camera? item)
        {
            if (item is null) { return null; }
            // Single-camera body: one PostCameraValue without the list wrapper, for the
            // "{path}/{id}" endpoints.
            var value = JsonSerializer.Serialize(CreatePostCameraValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertVirtualCameraContent(VirtualCamera? item)
        {
            if (item is null) { return null; }
            var value = JsonSerializer.Serialize(CreateVirtualCameraDetailValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertActiveRoleSetContent(ActiveRoleSet? item)
        {
            if (item is null) { return null; }
            // Only the id of the active role set is sent.
            var value = JsonSerializer.Serialize(new ActiveRoleSetValue() { Id = item.Id }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertRoleSetsContent(RoleSet? item)
        {
            if (item is null) { return null; }
            // One RoleSets object without the wrapper, used by the "{RoleSetsCommandPath}/{id}"
            // endpoint.
            var value = JsonSerializer.Serialize(CreateRoleSets(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertStageContent(Stage? item)
        {
            // Like the no-track-areas body, a null stage sends an empty string body instead of
            // null content.
            if (item is null) { return new StringContent(string.Empty); }
            var value = JsonSerializer.Serialize(CreateStageValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertNoTrackAreaContent(NoTrackArea? item)
        {
            if (item is null) { return new StringContent(string.Empty); }
            // Serializes the NoTrackArea model itself rather than going through the
            // CreateNoTrackArea mapping, so the JSON follows the model's own property names and
            // serialization attributes.
            var value = JsonSerializer.Serialize(item, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent? ConvertMarkerPointContent(int markerId)
        {
            // Body for capturing a marker point: the marker id and Action "EXECUTE". Pan and tilt
            // are left at whatever PanTiltPointValue's defaults are.
            var value = JsonSerializer.Serialize(new PanTiltPointValue
            {
                Id = markerId,
                Action = "EXECUTE"
            }, JsonOptions);

            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        public HttpContent ConvertCalibrationContent(int distance, int floorMarkerId, FlipMode flipMode)
        {
            // Builds a calibration run request. FlipMode is the enum name in upper case, so
            // FlipMode.Invert becomes "INVERT", which ConvertStringToFlipMode reads back.
            var calibration = new CalibrationValue
            {
                BaselineDistance = distance,
                Action = "EXECUTE",
                FloorMarkerId = floorMarkerId,
                FlipMode = $"{flipMode}".ToUpper()
            };

            // WhenWritingNull keeps the unset members of CalibrationValue, such as any null lists,
            // out of the JSON, so only the members that are set are posted.
            var jsonOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };
            return new StringContent(JsonSerializer.Serialize(calibration, jsonOptions), Encoding.UTF8, MediaType);
        }

        public HttpContent ConvertCalibrationContent(Calibration? value)
        {
            if (value is null) { return new StringContent(string.Empty); }
            // Converts the full stored calibration and then overrides Action with "RESTORE".
            // Because the order matters, any Action set by CreateCalibrationValue would be
            // replaced.
            var calibrationValue = CreateCalibrationValue(value);
            calibrationValue.Action = "RESTORE";

            // Null camera lists are omitted, but a null marker list was already turned into an
            // empty list by CreateCalibrationValue and is sent as [].
            var jsonOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };
            return new StringContent(JsonSerializer.Serialize(calibrationValue, jsonOptions), Encoding.UTF8, MediaType);
        }

        public HttpContent ConvertContent(dynamic value)
        {
            // Serializing through dynamic resolves the runtime type of value, so anonymous objects
            // and models both work. Null-valued members are dropped.
            var jsonOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };
            return new StringContent(JsonSerializer.Serialize(value, jsonOptions), Encoding.UTF8, MediaType);
        }

        private static (bool isInnerError, ResponseMessage errorResult) IsStatusAndSettingInnerError(string body)
        {
            // If the body deserializes to null, the Code access throws and the calling Get
            // method's catch handles it. Either a non-empty code or a non-empty message is enough
            // to count as an error, and both are returned as given.
            var responseMessage = JsonSerializer.Deserialize<ResponseMessageValue>(body)!;
            return (
                !string.IsNullOrEmpty(responseMessage.Code)
                    || !string.IsNullOrEmpty(responseMessage.Message),
                new ResponseMessage { Code = responseMessage.Code, Message = responseMessage.Message }
            );
        }

        private static (bool isInnerError, ResponseMessage errorResult) IsCommandInnerError(string body)
        {
            var responseMessage = JsonSerializer.Deserialize<ResponseMessageValue>(body)!;
            // The non-short-circuit | and & operators evaluate every term, but the result is the
            // same as with short-circuit operators. It is an error unless Code is exactly "200"
            // and Message is exactly "Success." For example, Code "200" with Message "OK" is an
            // error, and so is a missing message.
            var isInnerError = string.IsNullOrEmpty(responseMessage.Code)
                | string.IsNullOrEmpty(responseMessage.Message)
                | !(responseMessage.Code == "200"
                    & responseMessage.Message == "Success.");
            return (isInnerError, new ResponseMessage { Code = responseMessage.Code, Message = responseMessage.Message });
        }

        private VirtualCamera CreateVirtualCamera(VirtualCameraDetailValue item)
        {
            return new VirtualCamera
            {
                Id = item.Id,
                CameraName = item.CameraName,
            };
        }

        private RoleGroup CreateRoleGroup(RoleGroupValue item)
        {
            return new RoleGroup
            {
                Leader = item.Leader,
                Follower = item.Follower,
            };
        }

        private Relationship CreateRelationship(RelationshipValue item)
        {
            return new Relationship
            {
                VirtualCameraId = item.VirtualCameraId,
                RoleId = item.RoleId,
            };
        }

        /// <summary>
        /// Diagrams are converted only when present. A null diagram stays null on the model rather
        /// than becoming an empty list.
        /// </summary>
        private RoleSet CreateRoleSet(RoleSets item)
        {
            return new RoleSet
            {
                Id = item.Id,
                Name = item.Name,
                RoleDiagram = ConvertRoleDiagramList(item.RoleDiagram),
                RelationshipsDiagram = ConvertRelationshipsDiagramList(item.RelationshipDiagram),
            };
        }

        /// <summary>
        /// Post is matched case-insensitively. Free, Fix and Follower are each null when the wire
        /// field is absent, so the model keeps which sub-settings the device actually returned.
        /// </summary>
        private Role CreateRole(RoleDetailValue item)
        {
            return new Role
            {
                Id = item.Id,
                Name = item.Name,
                Post = ConvertStringToRolePost(item.Post),
                Free = CreateFree(item.Free),
                Fix = CreateFix(item.Fix),
                Follower = CreateFollower(item.Follower),
            };
        }

        private Free? CreateFree(FreeValue? item)
        {
            if (item is not null)
            {
                return new Free
                {
                    TransferSensitivity = ConvertTransferSensitivityValueToTransferSensitivity(item.TransferSensitivity),
                    LinkedTargetSizeRange = ConvertRangeValueToRange(item.LinkedTargetSizeRange)
                };
            }
            return null;
        }

        /// <summary>
        /// Reverse of CreateFree. It is used when posting roles, and null stays null, which the
        /// default options write as JSON null.
        /// </summary>
        private FreeValue? CreateFreeValue(Free? item)
        {
            if (item is not null)
            {
                return new FreeValue
                {
                    TransferSensitivity = ConvertTransferSensitivityToTransferSensitivityValue(item.TransferSensitivity),
                    LinkedTargetSizeRange = ConvertRangeToRangeValue(item.LinkedTargetSizeRange)
                };
            }
            return null;
        }

        private Follower? CreateFollower(FollowerValue? item)
        {
            if (item is not null)
            {
                // Missing numeric fields fall back to Follower.GetDefaultValue(). ValueOrDefault
                // also rejects integers that are not defined members of the enum, and
                // TrackingSensitivity falls back to Sensitivity.None. The cast to int truncates
                // any fractional part of TargetSize. TallyLockMode stays null when unrecognized,
                // unlike the system-wide setting, which falls back to a default.
                return new Follower
                {
                    FollowTarget = ConvertStringToFollowTarget(item.FollowTarget),
                    FollowTargetOptions = CreateFollowTargetOptions(item.FollowTargetOptions),
                    Zoom = ConvertStringToZoomKind(item.Zoom),
                    TargetSize = (int)(item.TargetSize ?? Follower.GetDefaultValue().TargetSize),
                    Composition = ConvertStringToFollowerComposition(item.Composition),
                    FaceDirection = CreateFaceDirection(item.FaceDirection),
                    HeadVerticalOffset = ValueOrDefault(item.HeadVerticalOffset, Follower.GetDefaultValue().HeadVerticalOffset),
                    TrackingSensitivity = ValueOrDefault(item.TrackingSensitivity, RoleSettingApp.Models.States.Sensitivity.None),
                    TargetSizeRange = ConvertRangeValueToRange(item.TargetSizeRange),
                    HeadHorizontalOffset = item.HeadHorizontalOffset ?? default,
                    TallyLockMode = ConvertStringToTallyLockMode(item.TallyLockMode),
                    CloseUp = CreateCloseUp(item.CloseUp),
                };
            }
            return null;
        }

        private FollowerValue? CreateFollowerValue(Follower? item)
        {
            if (item is not null)
            {
                // Enum members equal to their None value become null through ConvertTypeToString
                // and are then replaced by empty strings, except FrontComposition and
                // TallyLockMode, which stay null. TargetSizeRange bounds are cast through int to
                // double, so a bound of 5 goes out as 5.0.
                return new FollowerValue
                {
                    FollowTarget = ConvertTypeToString(item.FollowTarget, RoleSettingApp.Models.States.FollowTarget.None) ?? string.Empty,
                    FollowTargetOptions = CreateFollowTargetOptionsValue(item.FollowTargetOptions),
                    Zoom = ConvertTypeToString(item.Zoom, RoleSettingApp.Models.States.ZoomKind.None) ?? string.Empty,
                    TargetSize = item.TargetSize,
                    Composition = ConvertTypeToString(item.Composition, RoleSettingApp.Models.States.FollowerComposition.None) ?? string.Empty,
                    FaceDirection = item.FaceDirection is null ? null : new FaceDirectionValue
                    {
                        Sensitivity = item.FaceDirection.Sensitivity,
                        Strength = item.FaceDirection.Strength,
                        FrontComposition = ConvertTypeToString(item.FaceDirection.FrontComposition, RoleSettingApp.Models.States.FrontComposition.None),
                    },
                    HeadVerticalOffset = (int)item.HeadVerticalOffset,
                    TrackingSensitivity = (int)item.TrackingSensitivity,
                    TargetSizeRange = item.TargetSizeRange is null ? null : new RangeValue
                    {
                        Minimum = item.TargetSizeRange.Minimum == null ? null : (double)(int)item.TargetSizeRange.Minimum,
                        Maximum = item.TargetSizeRange.Maximum == null ? null : (double)(int)item.TargetSizeRange.Maximum,
                    },
                    HeadHorizontalOffset = item.HeadHorizontalOffset,
                    TallyLockMode = ConvertTypeToString(item.TallyLockMode, null),
                    CloseUp = CreateCloseUpValue(item.CloseUp),
                };
            }
            return null;
        }

        private PtzPosition? CreateFix(FixValue? item)
        {
            if (item is not null)
            {
                // Fix positions are copied field by field in both directions with no range checks
                // or unit changes.
                return new PtzPosition
                {
                    Pan = item.Pan,
                    Tilt = item.Tilt,
                    Zoom = item.Zoom
                };
            }
            return null;
        }

        private FixValue? CreateFixValue(PtzPosition? item)
        {
            if (item is not null)
            {
                return new FixValue
                {
                    Pan = item.Pan,
                    Tilt = item.Tilt,
                    Zoom = item.Zoom
                };
            }
            return null;
        }

        private FollowTargetOptions? CreateFollowTargetOptions(FollowTargetOptionsValue? item)
        {
            if (item is not null)
            {
                // The base point string is matched case-insensitively. Group options are converted
                // only when present.
                return new FollowTargetOptions
                {
                    BasePoint = ConvertStringToBasePoint(item.BasePoint),
                    Index = item.Index,
                    ExcludeMainTarget = item.ExcludeMainTarget,
                    Group = CreateGroupOptions(item.Group)
                };
            }
            return null;
        }

        private FollowTargetOptionsValue? CreateFollowTargetOptionsValue(FollowTargetOptions? item)
        {
            if (item is not null)
            {
                return new FollowTargetOptionsValue
                {
                    BasePoint = ConvertBasePointToString(item.BasePoint),
                    Index = item.Index,
                    ExcludeMainTarget = item.ExcludeMainTarget,
                    Group = CreateGroupOptionsValue(item.Group)
                };
            }
            return null;
        }

        private string? ConvertBasePointToString(BasePoint? item)
        {
            // Inverse of ConvertStringToBasePoint, with the member names used as they stand. None
            // or null maps to null, which the default options write as JSON null.
            return item switch
            {
                BasePoint.StageRightEnd => "STAGERIGHTEND",
                BasePoint.MainTargeRight => "MAINTARGETRIGHT",
                BasePoint.MainTargetLeft => "MAINTARGETLEFT",
                BasePoint.StageLeftEnd => "STAGELEFTEND",
                _ => null,
            };
        }

        private FaceDirection? CreateFaceDirection(FaceDirectionValue? item)
        {
            if (item is not null)
            {
                // Sensitivity and Strength are copied unchanged. Only FrontComposition is
                // converted from its string.
                return new FaceDirection
                {
                    Sensitivity = item.Sensitivity,
                    Strength = item.Strength,
                    FrontComposition = ConvertStringToFrontComposition(item.FrontComposition)
                };
            }
            return null;
        }

        private Position? CreatePosition(PositionValue? item)
        {
            if (item is not null)
            {
                // Plain copies of X, Y and Z. No unit or axis conversion is applied in either
                // direction.
                return new Position
                {
                    X = item.X,
                    Y = item.Y,
                    Z = item.Z,
                };
            }
            return null;
        }

        private PositionValue? CreatePositionValue(Position? item)
        {
            if (item is not null)
            {
                return new PositionValue
                {
                    X = item.X,
                    Y = item.Y,
                    Z = item.Z,
                };
            }
            return null;
        }

        private Orientation? CreateOrientation(OrientationValue? item)
        {
            if (item is not null)
            {
                // Plain copies of Roll, Pitch and Yaw, mirrored by CreateOrientationValue.
                return new Orientation
                {
                    Roll = item.Roll,
                    Pitch = item.Pitch,
                    Yaw = item.Yaw,
                };
            }
            return null;
        }

        private OrientationValue? CreateOrientationValue(Orientation? item)
        {
            if (item is not null)
            {
                return new OrientationValue
                {
                    Roll = item.Roll,
                    Pitch = item.Pitch,
                    Yaw = item.Yaw,
                };
            }
            return null;
        }

        private string? CreatePasswordForEncrypt(string? item)
        {
            // Non-empty passwords are passed to WebviewUtils.EncryptStringByRandomNum with 32
            // before posting. Null or empty passwords become null, which the default options write
            // as a JSON null password.
            if (!string.IsNullOrEmpty(item))
            {
                return WebviewUtils.EncryptStringByRandomNum(item, 32);
            }
            return null;
        }

        private string? CreatePasswordForDecrypt(string? item)
        {
            // Non-empty wire passwords go through WebviewUtils.DecryptStringByRandomNum. Null or
            // empty gives an empty string rather than null, unlike the encrypt direction.
            if (!string.IsNullOrEmpty(item))
            {
                return WebviewUtils.DecryptStringByRandomNum(item);
            }
            return string.Empty;
        }

        private IpAddress? CreateAddress(AddressValue? item)
        {
            if (item is not null)
            {
                // Copies the V4 and V6 strings as given, without validating the address format.
                return new IpAddress
                {
                    V4 = item.V4,
                    V6 = item.V6,
                };
            }
            return null;
        }

        private AddressValue? CreateAddressValue(IpAddress? item)
        {
            if (item is not null)
            {
                return new AddressValue
                {
                    V4 = item.V4,
                    V6 = item.V6,
                };
            }
            return null;
        }

        private DeviceType? CreateDeviceType(DeviceTypeValue? item)
        {
            if (item is not null)
            {
                // Wire types such as "REMOTE_CAMERA" are matched case-insensitively. Unknown types
                // become ConnectionDeviceType.None.
                return new DeviceType
                {
                    Type = ConvertStringToConnectionDevicelType(item.Type)
                };
            }

            return null;
        }

        private DeviceTypeValue? CreateDeviceTypeValue(DeviceType? item)
        {
            if (item is not null)
            {
                // ConnectionDeviceType.None gives a null Type. Other members go out as their
                // upper-cased names, so REMOTE_CAMERA stays "REMOTE_CAMERA".
                return new DeviceTypeValue
                {
                    Type = ConvertTypeToString(item.Type, ConnectionDeviceType.None)?.ToUpper()
                };
            }
            return null;
        }

        private ConnectionInformation? CreateConnectionInformation(GetConnectionInformationValue? item)
        {
            if (item is not null)
            {
                // A missing is_guest becomes false. The password is decrypted here, and the
                // connection status string maps to CameraConnectionState, falling back to None.
                return new ConnectionInformation
                {
                    Address = CreateAddress(item.Address),
                    IsGuest = item.IsGuest ?? default,
                    PortNo = item.Port,
                    UserName = item.UserName,
                    Password = CreatePasswordForDecrypt(item.Password),
                    MacAddress = item.MacAddress,
                    ConnectionState = ConvertStringToCameraConnectionState(item.ConnectionStatus),
                    ModelName = item.ModelName,
                };
            }
            return null;
        }

        private SubDeviceConnectionInformation? CreateSubDeviceConnectionInformation(GetSubDeviceConnectionInformationValue? item)
        {
            if (item is not null)
            {
                // Only the connection state is read for the sub-device. A missing status becomes
                // an empty string and so CameraConnectionState.None.
                return new SubDeviceConnectionInformation
                {
                    ConnectionState = ConvertStringToCameraConnectionState(item.ConnectionStatus ?? string.Empty)
                };
            }
            return null;
        }

        private PostConnectionInformationValue? CreateConnectionInformationValue(ConnectionInformation? item)
        {
            if (item is not null)
            {
                // Only the address, guest flag, port, user name and encrypted password are posted.
                // The MAC address, connection state and model name read in
                // CreateConnectionInformation are not sent back.
                return new PostConnectionInformationValue()
                {
                    Address = CreateAddressValue(item.Address),
                    IsGuest = item.IsGuest,
                    Port = item.PortNo,
                    UserName = item.UserName,
                    Password = CreatePasswordForEncrypt(item.Password),
                };
            }
            return null;
        }

        private RoleDetailValue CreateRoleValue(Role item)
        {
            // A Post whose numeric value is 0 is sent as null, while others become upper-case
            // names, so RolePost.Follower becomes "FOLLOWER", which ConvertStringToRolePost reads
            // back.
            return new RoleDetailValue()
            {
                Id = item.Id,
                Name = item.Name,
                Post = (int)item.Post == 0 ? null : $"{item.Post}".ToUpper(),
                Free = CreateFreeValue(item.Free),
                Fix = CreateFixValue(item.Fix),
                Follower = CreateFollowerValue(item.Follower),
            };
        }

        private PostMcoCameraValue CreatePostMcoCameraValue(McoCamera item)
        {
            return new PostMcoCameraValue()
            {
                CameraId = item.Id,
                AutoControl = item.AutoControl == RoleSettingApp.Models.States.OnOff.On ? "ON" : "OFF",
            };
        }

        private PostCameraValue CreatePostCameraValue(Camera item)
        {
            // A VirtualCameraId of 0 or below is sent as null, so 0 never reaches the device as an
            // id. SubDeviceConnectionInformation is read but never posted.
            return new PostCameraValue()
            {
                CameraId = item.Id,
                DeviceType = CreateDeviceTypeValue(item.DeviceType),
                CameraConnectionInformation = CreateConnectionInformationValue(item.CameraConnectionInformation),
                Position = CreatePositionValue(item.Position),
                Orientation = CreateOrientationValue(item.Orientation),
                VirtualCameraId = item.VirtualCameraId > 0 ? item.VirtualCameraId : null
            };
        }
        private RoleGroupValue CreateRoleGroupValue(RoleGroup item)
        {
            return new RoleGroupValue()
            {
                Leader = item.Leader,
                Follower = item.Follower == null ? null : new List<int>(item.Follower),
            };
        }

        private RelationshipValue CreateRelationshipValue(Relationship item)
        {
            return new RelationshipValue()
            {
                VirtualCameraId = item.VirtualCameraId,
                RoleId = item.RoleId,
            };
        }
        private Camera CreateCamera(GetCameraValue item)
        {
            // The virtual camera id is copied as given here, while the posting direction turns
            // values of 0 or below into null.
            return new Camera
            {
                Id = item.CameraId,
                DeviceType = CreateDeviceType(item.DeviceType),
                CameraConnectionInformation = CreateConnectionInformation(item.CameraConnectionInformation),
                SubDeviceConnectionInformation = CreateSubDeviceConnectionInformation(item.SubDeviceConnectionInformation),
                Position = CreatePosition(item.Position),
                Orientation = CreateOrientation(item.Orientation),
                VirtualCameraId = item.VirtualCameraId
            };
        }

        private Pose CreatePose(GetPoseValue item)
        {
            // Only the exact, case-sensitive string "CONNECTED" counts as connected. Any other
            // value, including null, gives Disconnected.
            return new Pose
            {
                Id = item.Id,
                ConnectionStatus = item.ConnectionStatus == "CONNECTED"
                    ? PoseDeviceConnectionStatus.Connected : PoseDeviceConnectionStatus.Disconnected,
                Address = CreateAddress(item.Address),
                Pan = item.Pan,
                Tilt = item.Tilt,
            };
        }

        private McoCamera CreateMcoCamera(GetMcoCameraValue item)
        {
            return new McoCamera
            {
                Id = item.CameraId,
                AutoControl = item.AutoControl == "ON" ? RoleSettingApp.Models.States.OnOff.On : RoleSettingApp.Models.States.OnOff.Off,
            };
        }

        private VirtualCameraDetailValue CreateVirtualCameraDetailValue(VirtualCamera item)
        {
            return new VirtualCameraDetailValue()
            {
                Id = item.Id,
                CameraName = item.CameraName,
            };
        }

        private RoleSets CreateRoleSets(RoleSet item)
        {
            // Null diagrams stay null, so the default options serialize them as JSON null rather
            // than as empty arrays.
            return new RoleSets()
            {
                Id = item.Id,
                Name = item.Name,
                RoleDiagram = item.RoleDiagram == null ? null : new List<RoleGroupValue>(item.RoleDiagram.Select(CreateRoleGroupValue)),
                RelationshipDiagram = item.RelationshipsDiagram == null
                    ? null
                    : new List<RelationshipValue>(item.RelationshipsDiagram.Select(CreateRelationshipValue)),
            };
        }

        private McoStatus CreateMcoStatus(McoStatusValue item)
        {
            // Returns a default McoStatus for a null input. This is how GetMcoStatus copes with a
            // literal null body.
            if (item is not null)
            {
                return new McoStatus
                {
                    Status = ConvertStringToMachineStatus(item.Status),
                    Performance = CreatePerformance(item.Performance)
                };
            }
            return new();
        }

        private Performance CreatePerformance(PerformanceValue? item)
        {
            if (item is not null)
            {
                // FPS is copied as is. A missing score object becomes a default PerformanceScore
                // instead of null.
                return new Performance
                {
                    Fps = item.Fps,
                    Score = item.Score is null ? new() : CreateLevel(item.Score),
                };
            }
            return new();
        }

        private PerformanceScore CreateLevel(PerformanceScoreValue item)
        {
            if (item is not null)
            {
                // The score level is copied, and the status string maps to FpsStatus, where
                // unknown values count as Stable.
                return new PerformanceScore
                {
                    Level = item.Level,
                    Status = ConvertStringToFpsStatus(item.Status),
                };
            }
            return new();
        }

        private StageValue CreateStageValue(Stage item)
        {
            return new StageValue
            {
                Width = item.Width,
                Height = item.Height,
                HorizontalOffset = item.HorizontalOffset,
                VerticalOffset = item.VerticalOffset,
            };
        }


        private Stage CreateStage(StageValue item)
        {
            return new Stage
            {
                Width = item.Width,
                Height = item.Height,
                HorizontalOffset = item.HorizontalOffset,
                VerticalOffset = item.VerticalOffset,
            };
        }

        private NoTrackAreaValue CreateNoTrackArea(NoTrackArea item)
        {
            // Shape is always a string: None gives null from ConvertTypeToString, which is
            // replaced by "NONE", and Rectangle gives "RECTANGLE".
            return new NoTrackAreaValue
            {
                Id = item.Id,
                Shape = ConvertTypeToString(item.Shape, Shape.None)?.ToUpper() ?? Shape.None.ToString().ToUpper(),
                Width = item.Width,
                Height = item.Height,
                HorizontalOffset = item.HorizontalOffset,
                VerticalOffset = item.VerticalOffset,
            };
        }

        private NoTrackArea CreateNoTrackArea(NoTrackAreaValue item)
        {
            // Reverse mapping. Any shape string other than "RECTANGLE", in any case, becomes
            // Shape.None.
            return new NoTrackArea
            {
                Id = item.Id,
                Shape = ConvertStringToShape(item.Shape),
                Width = item.Width,
                Height = item.Height,
                HorizontalOffset = item.HorizontalOffset,
                VerticalOffset = item.VerticalOffset,
            };
        }

        private CalibrationValue CreateCalibrationValue(Calibration item)
        {
            // Markers always become a list, empty when the model has none, while null camera and
            // overhead-camera lists stay null. CalibrationResult is not copied into the outgoing
            // value.
            return new CalibrationValue
            {
                BaselineDistance = item.BaselineDistance,
                Markers = item.Markers == null ? new() : new List<MarkerValue>(item.Markers.Select(CreateMakerValue)),
                Cameras = item.Cameras == null ? null : new List<CalibrationCameraValue>(item.Cameras.Select(CreateCalibrationCameraValue)),
                OverheadCameras = item.OverheadCameras == null ? null : new List<CalibrationCameraValue>(item.OverheadCameras.Select(CreateCalibrationCameraValue)),
                FloorMarkerId = item.FloorMarkerId,
                FlipMode = $"{item.FlipMode}".ToUpper()
            };
        }

        private Calibration CreateCalibration(CalibrationValue item)
        {
            // Same null rules as the outgoing direction. CalibrationResult is converted only when
            // present, and a missing or unknown FlipMode becomes Auto.
            return new Calibration
            {
                BaselineDistance = item.BaselineDistance,
                Markers = item.Markers == null ? new() : new List<Marker>(item.Markers.Select(CreateMaker)),
                Cameras = item.Cameras == null ? null : new List<CalibrationCamera>(item.Cameras.Select(CreateCalibrationCamera)),
                OverheadCameras = item.OverheadCameras == null ? null : new List<CalibrationCamera>(item.OverheadCameras.Select(CreateCalibrationCamera)),
                CalibrationResult = item.CalibrationResult == null ? null : CreateCalibrationResult(item.CalibrationResult),
                FloorMarkerId = item.FloorMarkerId,
                FlipMode = ConvertStringToFlipMode(item.FlipMode),
            };
        }

        private MarkerValue CreateMakerValue(Marker item)
        {
            if (item is not null)
            {
                // Marker position is converted through CreatePositionValue, so a null position
                // stays null.
                return new MarkerValue
                {
                    Id = item.Id,
                    Position = CreatePositionValue(item.Position)
                };
            }
            return new();
        }

        private Marker CreateMaker(MarkerValue item)
        {
            if (item is not null)
            {
                return new Marker
                {
                    Id = item.Id,
                    Position = CreatePosition(item.Position)
                };
            }
            return new();
        }

        private CalibrationCameraValue CreateCalibrationCameraValue(CalibrationCamera item)
        {
            if (item is not null)
            {
                // Points keep their order. A null point list stays null instead of becoming empty.
                return new()
                {
                    Id = item.Id,
                    Points = item.Points == null ? null : new(item.Points.Select(CreatePanTiltPointValue)),
                };
            }
            return new();
        }

        private CalibrationCamera CreateCalibrationCamera(CalibrationCameraValue item)
        {
            if (item is not null)
            {
                return new()
                {
                    Id = item.Id,
                    Points = item.Points == null ? null : new(item.Points.Select(CreatePanTiltPoint)),
                };
            }
            return new();
        }

        private CalibrationResultValue CreateCalibrationResultValue(CalibrationResult item)
        {
            if (item is not null)
            {
                // Status is written with ToString, so it carries the enum member name as is,
                // without the upper-casing that the other writers apply.
                return new()
                {
                    Status = item.Status.ToString(),
                    LastCompletedTime = item.LastCompletedTime,
                };
            }
            return new();
        }

        private CalibrationResult CreateCalibrationResult(CalibrationResultValue item)
        {
            if (item is not null)
            {
                // Status strings are matched case-insensitively, and unknown or missing values
                // count as Success. LastCompletedTime is copied unchanged.
                return new()
                {
                    Status = ConvertStringToCalibrationStatus(item.Status),
                    LastCompletedTime = item.LastCompletedTime,
                };
            }
            return new();
        }

        private PanTiltPointValue CreatePanTiltPointValue(PanTiltPoint item)
        {
            if (item is not null)
            {
                // Copies the id, pan and tilt. Calibration points do not carry an Action field,
                // unlike the marker body built in ConvertMarkerPointContent.
                return new()
                {
                    Id = item.Id,
                    Pan = item.Pan,
                    Tilt = item.Tilt,
                };
            }
            return new();
        }

        private PanTiltPoint CreatePanTiltPoint(PanTiltPointValue item)
        {
            if (item is not null)
            {
                return new()
                {
                    Id = item.Id,
                    Pan = item.Pan,
                    Tilt = item.Tilt,
                };
            }
            return new();
        }

        private GroupPoint? CreateGroupPoint(GroupPointValue? item)
        {
            if (item is not null)
            {
                // A missing index defaults to 1. The base string is matched case-insensitively,
                // and unknown strings give GroupBasePoint.None.
                return new()
                {
                    Base = ConvertStringToGroupBasePoint(item.Base),
                    Index = item.Index ?? 1
                };
            }
            return null;
        }

        private GroupPointValue? CreateGroupPointValue(GroupPoint? item)
        {
            if (item is not null)
            {
                // GroupBasePoint.None is written as null, and the index is sent as stored.
                return new()
                {
                    Base = ConvertGroupBasePointToString(item.Base),
                    Index = item.Index
                };
            }

            return null;
        }

        private GroupOptions? CreateGroupOptions(GroupOptionsValue? item)
        {
            if (item is not null)
            {
                // Missing start or end points become default GroupPoint instances, so the model
                // always has both. Only "RANGE" yields a non-None group type.
                return new()
                {
                    Type = ConvertStringToGroupType(item.Type),
                    StartPoint = CreateGroupPoint(item.StartPoint) ?? new GroupPoint(),
                    EndPoint = CreateGroupPoint(item.EndPoint) ?? new GroupPoint()
                };
            }

            return null;
        }

        private GroupOptionsValue? CreateGroupOptionsValue(GroupOptions? item)
        {
            if (item is not null)
            {
                // GroupType.None gives a null type, and null start or end points stay null.
                return new GroupOptionsValue()
                {
                    Type = ConvertGroupTypeToString(item.Type),
                    StartPoint = CreateGroupPointValue(item.StartPoint),
                    EndPoint = CreateGroupPointValue(item.EndPoint)
                };
            }

            return null;
        }

        private VisualizationDetection CreateVisualizationDetection(DetectionResultValue? item)
        {
            // A null detection gives camera id 0 and null Objects, because the null-conditional
            // chain skips the Select and ToList. Missing boxes give 0 for X, Y, Width and Height,
            // and a missing score gives level 0 and a null status.
            return new VisualizationDetection
            {
                CameraId = item?.CameraId ?? 0,
                Objects = item?.Objects
                    ?.Select(
                        o => new DetectionData
                        {
                            Id = o.Id,
                            Box = new DetectionDataBox
                            {
                                X = o.Box?.X ?? 0,
                                Y = o.Box?.Y ?? 0,
                                Width = o.Box?.Width ?? 0,
                                Height = o.Box?.Height ?? 0,
                            },
                            Score = new DetectionDataScore
                            {
                                Level = o.Score?.Level ?? 0,
                                Status = ToDetectionStatus(o.Score?.Status)
                            }
                        }
                    )
                    .ToList(),
            };
        }

        private DetectionStatus? ToDetectionStatus(string? status)
        {
            // Blank status gives null. Enum.TryParse ignores case, so "stable" and "STABLE" both
            // parse. It also accepts numeric strings.
            if (string.IsNullOrWhiteSpace(status)) return null;
            return Enum.TryParse<DetectionStatus>(status, true, out var result) ? result : null;
        }

        private Verification CreateVerification(VerificationValue item)
        {
            // A missing items array gives an empty list. Each item keeps its order.
            return new Verification
            {
                VerificationItems = item.Items is null ? new() : new(item.Items.Select(CreateVerificationItem)),
            };
        }

        private VerificationItem CreateVerificationItem(VerificationItemValue item)
        {
            if (item is not null)
            {
                // Result and Recommended fall back to default instances when absent. An
                // unrecognized status becomes VerificationStatus.Unavailable.
                return new VerificationItem
                {
                    Id = item.Id,
                    Name = item.Name,
                    Result = CreateResult(item.Result),
                    Recommended = CreateRecommended(item.Recommended),
                    Status = ConvertStringToVerificationStatus(item.Status)
                };
            }

            return new();
        }

        private Result CreateResult(ResultValue item)
        {
            if (item is not null)
            {
                return new()
                {
                    Distance = item.Distance,
                    Angle = item.Angle,
                };
            }
            return new();
        }

        private Recommended CreateRecommended(RecommendedValue item)
        {
            if (item is not null)
            {
                return new()
                {
                    Maximum = item.Maximum,
                    Minimum = item.Minimum,
                };
            }
            return new();
        }

        /// <summary>
        /// Used for enum-valued fields that the wire carries as integers. A null input, or a value
        /// that is not a defined member of TRet, returns the default. For example, a
        /// TrackingSensitivity of 2 is kept if 2 is defined and replaced if it is not. TRet must be
        /// an enum type, because Enum.IsDefined requires one.
        /// </summary>
        private TRet ValueOrDefault<T, TRet>(T input, TRet defaultValue)
        {
            if (input is not null)
            {
                if (!Enum.IsDefined(typeof(TRet), input))
                {
                    return defaultValue;
                }
                // The cast through object unboxes the boxed integer as the enum, which the runtime
                // allows when the underlying types match.
                return (TRet)(object)input;
            }

            return defaultValue;
        }

        private string? ConvertTypeToString<T>(T input, T defaultValue)
        {
            // Returns null when the value equals the given "none" value, and otherwise returns its
            // upper-cased name. For example, ZoomKind.Size gives "SIZE" and ZoomKind.None gives
            // null. Passing null as the default makes only a null input map to null.
            return EqualityComparer<T>.Default.Equals(input, defaultValue) ? null : $"{input}".ToUpper();
        }

        private List<RoleGroup>? ConvertRoleDiagramList(List<RoleGroupValue>? item)
        {
            if (item is not null)
            {
                // Wraps the mapped groups in a new list. Null input stays null, which
                // CreateRoleSet keeps on the model.
                return new(item.Select(CreateRoleGroup));
            }

            return null;
        }

        private List<Relationship>? ConvertRelationshipsDiagramList(List<RelationshipValue>? item)
        {
            if (item is not null)
            {
                return new(item.Select(CreateRelationship));
            }

            return null;
        }

        private RoleSettingApp.Models.States.Range? ConvertRangeValueToRange(RangeValue? item)
        {
            if (item is not null)
            {
                // Each bound is cast from its wire value to int, which truncates toward zero: 1.9
                // becomes 1 and -1.9 becomes -1. Null bounds stay null.
                return new()
                {
                    Minimum = item.Minimum is null ? null : (int)item.Minimum,
                    Maximum = item.Maximum is null ? null : (int)item.Maximum
                };
            }
            return null;
        }

        private RangeValue? ConvertRangeToRangeValue(RoleSettingApp.Models.States.Range? item)
        {
            if (item is not null)
            {
                // Widens the int bounds back to double for the wire. Null bounds stay null.
                return new()
                {
                    Minimum = item.Minimum is null ? null : (double)item.Minimum,
                    Maximum = item.Maximum is null ? null : (double)item.Maximum,
                };
            }
            return null;
        }

        private TransferSensitivity? ConvertTransferSensitivityValueToTransferSensitivity(TransferSensitivityValue? item)
        {
            if (item is not null)
            {
                // Copies only Degree. A missing transfer sensitivity stays null on the model.
                return new()
                {
                    Degree = item.Degree
                };
            }
            return null;
        }

        private TransferSensitivityValue? ConvertTransferSensitivityToTransferSensitivityValue(TransferSensitivity? item)
        {
            if (item is not null)
            {
                return new()
                {
                    Degree = item.Degree
                };
            }
            return null;
        }

        private HttpContent? ConvertRoleSetsContent(List<RoleSet>? item)
        {
            if (item is null) { return null; }
            // SelectMany over one-element lists gives the same sequence as mapping each role set
            // with CreateRoleSets, so the order and the count of the input list are kept.
            var value = JsonSerializer.Serialize(new RoleSetValue()
            {
                RoleSets = [.. item.SelectMany(rs => new List<RoleSets>() { CreateRoleSets(rs) })]
            }, JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertRolesContent(Role? item)
        {
            if (item is null) { return null; }
            // Single-role body for "{RolesCommandPath}/{id}", built with the same CreateRoleValue
            // mapping as the list.
            var value = JsonSerializer.Serialize(CreateRoleValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertMcoSettingsTallyLockContent(OnOff value)
        {
            var stringValue = JsonSerializer.Serialize(new McoSettingsTallyLockValue()
            {
                TallyLock = value == OnOff.On ? "ON" : "OFF",
            }, JsonOptions);
            return new StringContent(stringValue, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertMcoSettingsTallyLockModeContent(TallyLockMode value)
        {
            var stringValue = JsonSerializer.Serialize(new McoSettingsTallyLockModeValue()
            {
                TallyLockMode = value.ToString().ToUpper()
            }, JsonOptions);
            return new StringContent(stringValue, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertMcoSettingsRetargetPolicyContent(RetargetPolicy value)
        {
            // Both retarget flags are always sent together, so changing one requires passing the
            // current value of the other.
            var stringValue = JsonSerializer.Serialize(new McoSettingsRetargetPolicyValue()
            {
                RetargetPolicy = new()
                {
                    SubjectOrderChange = value.SubjectOrderChange,
                    StageEntry = value.StageEntry,
                }
            }, JsonOptions);
            return new StringContent(stringValue, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertMcoCamerasContent(McoCamera? item)
        {
            if (item is null) { return null; }
            // Single MCO camera body with the same id and ON/OFF shape as the list entries.
            var value = JsonSerializer.Serialize(CreatePostMcoCameraValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        private HttpContent? ConvertOverheadCamerasContent(Camera? item)
        {
            if (item is null) { return null; }
            // Single overhead camera body with the same mapping as regular cameras.
            var value = JsonSerializer.Serialize(CreatePostCameraValue(item), JsonOptions);
            return new StringContent(value, Encoding.UTF8, MediaType);
        }

        private CloseUp? CreateCloseUp(CloseUpValue? item)
        {
            if (item is not null)
            {
                // Only the Enabled flag is carried across in either direction.
                return new CloseUp
                {
                    Enabled = item.Enabled,
                };
            }
            return null;
        }

        private CloseUpValue? CreateCloseUpValue(CloseUp? item)
        {
            if (item is not null)
            {
                return new CloseUpValue
                {
                    Enabled = item.Enabled,
                };
            }
            return null;
        }

        private RolePost ConvertStringToRolePost(string? item)
        {
            // Wire strings are matched case-insensitively, and anything unrecognized, including
            // null, gives RolePost.None, which CreateRoleValue sends back as null.
            return item?.ToUpper() switch
            {
                "FREE" => RolePost.Free,
                "FOLLOWER" => RolePost.Follower,
                "FIX" => RolePost.Fix,
                _ => RolePost.None,
            };
        }

        private FollowTarget ConvertStringToFollowTarget(string? item)
        {
            // Case-insensitive. Unknown or missing targets become FollowTarget.None, which
            // CreateFollowerValue writes back as an empty string.
            return item?.ToUpper() switch
            {
                "SAME" => FollowTarget.Same,
                "STAGELEFTEND" => FollowTarget.StageLeftEnd,
                "STAGERIGHTEND" => FollowTarget.StageRightEnd,
                "ALL" => FollowTarget.All,
                "BASEPOINT" => FollowTarget.BasePoint,
                "GROUP" => FollowTarget.Group,
                _ => FollowTarget.None,
            };
        }

        private BasePoint ConvertStringToBasePoint(string? item)
        {
            // Inverse of ConvertBasePointToString. Unrecognized strings become BasePoint.None.
            return item?.ToUpper() switch
            {
                "STAGERIGHTEND" => BasePoint.StageRightEnd,
                "MAINTARGETRIGHT" => BasePoint.MainTargeRight,
                "MAINTARGETLEFT" => BasePoint.MainTargetLeft,
                "STAGELEFTEND" => BasePoint.StageLeftEnd,
                _ => BasePoint.None,
            };
        }

        private CameraConnectionState ConvertStringToCameraConnectionState(string? item)
        {
            // Case-insensitive mapping of connection status strings. Anything else, including
            // null, gives CameraConnectionState.None.
            return item?.ToUpper() switch
            {
                "CONNECTED" => CameraConnectionState.Connected,
                "DISCONNECTED" => CameraConnectionState.Disconnected,
                "STANDBY" => CameraConnectionState.Standby,
                "UNAUTHORIZED" => CameraConnectionState.Unauthorized,
                _ => CameraConnectionState.None
            };
        }

        private RoleSettingApp.Models.States.MachineStatus ConvertStringToMachineStatus(string? item)
        {
            // Unknown or missing machine status gives MachineStatus.None rather than an exception.
            return item?.ToUpper() switch
            {
                "BUSY" => RoleSettingApp.Models.States.MachineStatus.Busy,
                "RUNNING" => RoleSettingApp.Models.States.MachineStatus.Running,
                "IDLE" => RoleSettingApp.Models.States.MachineStatus.Idle,
                "BOOTING" => RoleSettingApp.Models.States.MachineStatus.Booting,
                _ => RoleSettingApp.Models.States.MachineStatus.None
            };
        }

        private ZoomKind ConvertStringToZoomKind(string? item)
        {
            // "SIZE", "FORWARD" and "REVERSE" map to ZoomKind members. Others give None, which
            // goes back out as an empty string.
            return item?.ToUpper() switch
            {
                "FORWARD" => ZoomKind.Forward,
                "REVERSE" => ZoomKind.Reverse,
                "SIZE" => ZoomKind.Size,
                _ => ZoomKind.None,
            };
        }

        private ConnectionDeviceType ConvertStringToConnectionDevicelType(string? item)
        {
            // Wire names match the enum member names exactly, so the outgoing ToUpper leaves them
            // unchanged.
            return item?.ToUpper() switch
            {
                "REMOTE_CAMERA" => ConnectionDeviceType.REMOTE_CAMERA,
                "CEOS" => ConnectionDeviceType.CEOS,
                "VIDEO_CAMERA" => ConnectionDeviceType.VIDEO_CAMERA,
                "SYSTEM_CAMERA" => ConnectionDeviceType.SYSTEM_CAMERA,
                _ => ConnectionDeviceType.None,
            };
        }

        private Shape ConvertStringToShape(string? item)
        {
            // "NONE" and every unrecognized value both give Shape.None. Only "RECTANGLE" gives a
            // rectangle.
            return item?.ToUpper() switch
            {
                "RECTANGLE" => Shape.Rectangle,
                "NONE" => Shape.None,
                _ => Shape.None,
            };
        }

        private FollowerComposition ConvertStringToFollowerComposition(string? item)
        {
            // Unknown compositions give FollowerComposition.None, written back as an empty string.
            return item?.ToUpper() switch
            {
                "MANUAL" => FollowerComposition.Manual,
                "FACEDIRECTION" => FollowerComposition.FaceDirection,
                _ => FollowerComposition.None,
            };
        }

        private FrontComposition ConvertStringToFrontComposition(string? item)
        {
            // Unknown front compositions give None, written back as null because no empty-string
            // fallback is applied for it.
            return item?.ToUpper() switch
            {
                "KEEP" => FrontComposition.Keep,
                "CENTER" => FrontComposition.Center,
                _ => FrontComposition.None,
            };
        }

        private LicenseStatus ConvertMcoLicenseValueToLicenseStatus(McoLicenseValue value)
        {
            // The null-conditional value handles a null argument. The wire string "EXPIREDSOON"
            // maps to LicenseStatusType.ExpiringSoon. Unknown license statuses give NotRegistered,
            // and unknown feature or model types give None.
            return new LicenseStatus
            {
                FeatureType = value?.FeatureType?.ToUpper() switch
                {
                    "LITE" => FeatureType.Lite,
                    "FULL" => FeatureType.Full,
                    "NONE" => FeatureType.None,
                    _ => FeatureType.None
                },
                LicenseStatusType = value?.LicenseStatusType?.ToUpper() switch
                {
                    "VALID" => LicenseStatusType.Valid,
                    "EXPIREDSOON" => LicenseStatusType.ExpiringSoon,
                    "INVALID" => LicenseStatusType.Invalid,
                    "NOTREGISTERED" => LicenseStatusType.NotRegistered,
                    _ => LicenseStatusType.NotRegistered
                },
                LicenseModelType = value?.LicenseModelType?.ToUpper() switch
                {
                    "TRIAL" => LicenseModelType.Trial,
                    "UNIT" => LicenseModelType.Unit,
                    "TERM" => LicenseModelType.Term,
                    "PERMANENT" => LicenseModelType.Permanent,
                    "NONE" => LicenseModelType.None,
                    _ => LicenseModelType.None,
                },
                LicenseStartDate = ParseNullableDateTime(value?.LicenseStartDate),
                LicenseEndDate = ParseNullableDateTime(value?.LicenseEndDate),
            };
        }

        private RoleSettingApp.Models.States.CalibrationStatus ConvertStringToCalibrationStatus(string? item)
        {
            // Unknown or missing calibration status strings give Success, so callers cannot tell
            // an absent status from a real success.
            return item?.ToUpper() switch
            {
                "SUCCESS" => RoleSettingApp.Models.States.CalibrationStatus.Success,
                "INVALID_PARAM" => RoleSettingApp.Models.States.CalibrationStatus.InvalidParam,
                "NOT_OPTIMIZED" => RoleSettingApp.Models.States.CalibrationStatus.NotOptimized,
                "FAILURE" => RoleSettingApp.Models.States.CalibrationStatus.Failure,
                _ => RoleSettingApp.Models.States.CalibrationStatus.Success
            };
        }

        private RoleSettingApp.Models.States.FpsStatus ConvertStringToFpsStatus(string? item)
        {
            // Only "UNSTABLE" gives Unstable. Everything else, including null, counts as Stable.
            return item?.ToUpper() switch
            {
                "STABLE" => RoleSettingApp.Models.States.FpsStatus.Stable,
                "UNSTABLE" => RoleSettingApp.Models.States.FpsStatus.Unstable,
                _ => RoleSettingApp.Models.States.FpsStatus.Stable,
            };
        }

        private RoleSettingApp.Models.States.TallyLockMode? ConvertStringToTallyLockMode(string? item)
        {
            // Returns null for unknown values so each caller picks its own fallback: the system
            // default in GetMcoSettings, or null on a follower.
            return item?.ToUpper() switch
            {
                "SIZE" => RoleSettingApp.Models.States.TallyLockMode.Size,
                "ZOOM" => RoleSettingApp.Models.States.TallyLockMode.Zoom,
                "PTZ" => RoleSettingApp.Models.States.TallyLockMode.Ptz,
                _ => null,
            };
        }

        private GroupType ConvertStringToGroupType(string? item)
        {
            // Only "RANGE" is recognized. Anything else gives GroupType.None, which is written
            // back as null.
            return item?.ToUpper() switch
            {
                "RANGE" => GroupType.Range,
                _ => GroupType.None,
            };
        }

        private GroupBasePoint ConvertStringToGroupBasePoint(string? item)
        {
            // Only the two stage ends are recognized. Other bases give None, written back as null.
            return item?.ToUpper() switch
            {
                "STAGELEFTEND" => GroupBasePoint.StageLeftEnd,
                "STAGERIGHTEND" => GroupBasePoint.StageRightEnd,
                _ => GroupBasePoint.None,
            };
        }

        private string? ConvertGroupTypeToString(GroupType? item)
        {
            return item switch
            {
                GroupType.Range => "RANGE",
                _ => null
            };
        }

        private string? ConvertGroupBasePointToString(GroupBasePoint? item)
        {
            return item switch
            {
                GroupBasePoint.StageLeftEnd => "STAGELEFTEND",
                GroupBasePoint.StageRightEnd => "STAGERIGHTEND",
                _ => null,
            };
        }

        private VerificationStatus ConvertStringToVerificationStatus(string? item)
        {
            // Unknown or missing verification statuses give Unavailable instead of one of the
            // three real outcomes.
            return item?.ToUpper() switch
            {
                "OK" => VerificationStatus.Ok,
                "WARN" => VerificationStatus.Warn,
                "FAILED" => VerificationStatus.Failed,
                _ => VerificationStatus.Unavailable,
            };
        }

        private FlipMode ConvertStringToFlipMode(string? item)
        {
            // Any value other than "INVERT" gives Auto, including a missing field, which matches
            // what an empty CalibrationValue produces.
            return item?.ToUpper() switch
            {
                "AUTO" => FlipMode.Auto,
                "INVERT" => FlipMode.Invert,
                _ => FlipMode.Auto,
            };
        }

        private DateTime? ParseNullableDateTime(string? dateString)
        {
            // Blank or whitespace strings give null rather than DateTime.MinValue.
            if (string.IsNullOrWhiteSpace(dateString))
            {
                return null;
            }

            // DateTime.TryParse uses the current culture, so the accepted formats depend on the
            // machine's culture settings. Strings that fail to parse give null instead of
            // throwing.
            if (DateTime.TryParse(dateString, out var result))
            {
                return result;
            }
            return null;
        }
    }
}
