/*
 * Typed result envelopes for edge device requests: each pairs a success flag, the HTTP status code
 * and a ResponseMessage with a decoded payload in Value. The earlier classes repeat the same four
 * members by hand, while the later ones derive from EdgeBoxProtocolBase and differ only in payload
 * type. All of them default StatusCode to InternalServerError and IsSuccess to false, so an
 * envelope built with the parameterless constructor reads as a failure until its members are set.
 * These are the return types of the EdgeBoxProtocol read operations.
 */
using System.Collections.Generic;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// Result of a roles read, with the role list in Value. Response has no initializer here, so it
/// stays null after the parameterless constructor, unlike the calibration, verification, stage and
/// no-track-area results.
/// </summary>
public class RolesResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; }
    public List<Role> Value { get; set; }

    public RolesResult()
    {
    }

    public RolesResult(bool isSuccess, System.Net.HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }

    /// <summary>
    /// The arguments are stored as given, with no checks; IsSuccess is not derived from statusCode,
    /// so the caller sets both consistently.
    /// </summary>
    public RolesResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        List<Role> value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

/// <summary>
/// Result of a settings read, with the settings object in Value.
/// </summary>
public class McoSettingsResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; }
    /// <summary>
    /// Value is get-only, so only the four-argument constructor can fill it; after the
    /// parameterless constructor it stays null for good.
    /// </summary>
    public McoSettings Value { get; }

    public McoSettingsResult()
    {
    }

    public McoSettingsResult(bool isSuccess, System.Net.HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }

    public McoSettingsResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        McoSettings value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

public class McoCamerasResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; }
    /// <summary>
    /// Value is get-only here too, so a camera list can only arrive through the constructor.
    /// </summary>
    public List<McoCamera> Value { get; }

    public McoCamerasResult()
    {
    }

    public McoCamerasResult(bool isSuccess, System.Net.HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }

    public McoCamerasResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        List<McoCamera> value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

/// <summary>
/// Result of an overhead camera read; unlike McoCamerasResult its Value has a setter and can be
/// filled after construction.
/// </summary>
public class OverheadCamerasResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; }
    public List<Camera> Value { get; set; }

    public OverheadCamerasResult()
    {
    }

    public OverheadCamerasResult(bool isSuccess, System.Net.HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }

    public OverheadCamerasResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        List<Camera> value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

public class CalibrationInfoResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    /// <summary>
    /// Response starts as an empty ResponseMessage, so it can be read without a null check even
    /// when no response was assigned.
    /// </summary>
    public ResponseMessage Response { get; set; } = new ();
    /// <summary>
    /// Get-only Value: only the constructor can set the calibration data.
    /// </summary>
    public Calibration Value { get; }

    public CalibrationInfoResult()
    {
    }

    public CalibrationInfoResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        Calibration value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

public class VerificationResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; } = new ();
    public Verification Value { get; }

    public VerificationResult()
    {
    }

    public VerificationResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        Verification value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

public class StageResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; } = new ();
    public Stage Value { get; }

    public StageResult()
    {
    }

    public StageResult(
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        Stage value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

/// <summary>
/// Result of a no-track-area read; Value is settable and Response starts as an empty
/// ResponseMessage.
/// </summary>
public class NoTrackAreasResult : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; } = new ();
    public List<NoTrackArea> Value { get; set; }

    public NoTrackAreasResult()
    {
    }

    public NoTrackAreasResult
    (
        bool isSuccess,
        System.Net.HttpStatusCode statusCode,
        ResponseMessage response,
        List<NoTrackArea> value
    )
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

/// <summary>
/// Generic form of the envelopes above, with T2 as the payload type held in Value; Response starts
/// non-null and Value has a setter.
/// </summary>
public class EdgeBoxProtocolBase<T1, T2> : IEdgeBoxAccessResult
{
    public bool IsSuccess { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; } = System.Net.HttpStatusCode.InternalServerError;
    public ResponseMessage Response { get; set; } = new ();
    public T2 Value { get; set; }

    public EdgeBoxProtocolBase()
    {
    }

    public EdgeBoxProtocolBase(bool isSuccess, System.Net.HttpStatusCode statusCode, ResponseMessage response,
        T2 value)
    {
        IsSuccess = isSuccess;
        StatusCode = statusCode;
        Response = response;
        Value = value;
    }
}

/// <summary>
/// Derived results declare only the four-argument constructor, so C# gives them no parameterless
/// one and every member must be supplied at construction.
/// </summary>
public class FieldOfViewResult : EdgeBoxProtocolBase<FieldOfViewResult, List<FieldOfView>>
{
    public FieldOfViewResult(bool isSuccess, System.Net.HttpStatusCode statusCode, ResponseMessage response,
        List<FieldOfView> value)
        : base(isSuccess, statusCode, response, value)
    {
    }
}

public class DetectionObjectsResult : EdgeBoxProtocolBase<DetectionObjectsResult, List<DetectionObject>>
{
    public DetectionObjectsResult(bool isSuccess, System.Net.HttpStatusCode statusCode, ResponseMessage response,
        List<DetectionObject> value)
        : base(isSuccess, statusCode, response, value)
    {
    }
}

public class TargetObjectsResult : EdgeBoxProtocolBase<TargetObjectsResult, List<TargetObject>>
{
    public TargetObjectsResult(bool isSuccess, System.Net.HttpStatusCode statusCode, ResponseMessage response,
        List<TargetObject> value)
        : base(isSuccess, statusCode, response, value)
    {
    }
}

public class VisualizationDetectionResult : EdgeBoxProtocolBase<VisualizationDetectionResult,
    List<VisualizationDetection>>
{
    public VisualizationDetectionResult(bool isSuccess, System.Net.HttpStatusCode statusCode,
        ResponseMessage response, List<VisualizationDetection> value)
        : base(isSuccess, statusCode, response, value)
    {
    }
}
