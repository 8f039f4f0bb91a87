/*
 * Result types returned by edge controller calls. Each pairs a success flag and an HTTP status,
 * exposed through IEdgeBoxAccessResult, with the response message and, for most types, a typed
 * value. StatusCode starts as InternalServerError and IsSuccess as false, so a result made by a
 * parameterless constructor and never filled in reads as a failure.
 */
using RoleSettingApp.Models.States;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace RoleSettingApp.Models.Middlewares
{
    /// <summary>
    /// Common view for code that only needs success and status, whatever the payload type.
    /// </summary>
    public interface IEdgeBoxAccessResult
    {
        bool IsSuccess { get; set; }
        HttpStatusCode StatusCode { get; set; }
    }

    public class ControlResult : IEdgeBoxAccessResult
    {
        /// <summary>
        /// The 500 default holds only after the parameterless constructor; the other constructor
        /// always overwrites it.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public ControlResult() { }
        public ControlResult(bool isSuccess, HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage()) { }
        /// <summary>
        /// DeviceMiddleware builds one this way as its default success for a camera update with
        /// nothing to send, with code "200" and message "Success.".
        /// </summary>
        public ControlResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
        }
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Null after the parameterless constructor until something sets it.
        /// </summary>
        public ResponseMessage Response { get; set; }

    }

    public class McoStatusResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        /// <summary>
        /// There is no parameterless constructor, so every status result is built with a value; the
        /// version-mismatch flag is null when the caller omits it.
        /// </summary>
        public McoStatusResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, McoStatus value, bool? isApiVersionMismatch = default)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
            IsApiVersionMismatch = isApiVersionMismatch;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? IsApiVersionMismatch { get; set; }
        public McoStatus Value { get; set; }
    }

    public class McoLicenseResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        /// <summary>
        /// Like the status result, it can only be built with every value supplied.
        /// </summary>
        public McoLicenseResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, LicenseStatus value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        public LicenseStatus Value { get; set; }

    }

    public class ActiveRoleSetResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public ActiveRoleSetResult() { }
        public ActiveRoleSetResult(bool isSuccess, HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), 0) { }
        public ActiveRoleSetResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, int value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        public int Value { get; set; }
    }

    public class CamerasResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public CamerasResult() { }
        public CamerasResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, List<Camera> value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        public List<Camera> Value { get; set; }
    }

    public class PosesResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public PosesResult() { }

        /// <summary>
        /// Marks this constructor as setting the required members, so it compiles without an object
        /// initializer; the parameterless one needs an initializer that sets Response and Value.
        /// </summary>
        [SetsRequiredMembers]
        public PosesResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, List<Pose> value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public required ResponseMessage Response { get; set; }
        public required List<Pose> Value { get; set; }
    }

    public class VirtualCamerasResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public VirtualCamerasResult() { }
        public VirtualCamerasResult(bool isSuccess, HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }
        public VirtualCamerasResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, List<VirtualCamera> value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        public List<VirtualCamera> Value { get; set; }
    }

    public class RoleSetsResult : IEdgeBoxAccessResult
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.InternalServerError;
        public RoleSetsResult() { }
        public RoleSetsResult(bool isSuccess, HttpStatusCode statusCode) : this(isSuccess, statusCode, new ResponseMessage(), new()) { }
        public RoleSetsResult(bool isSuccess, HttpStatusCode statusCode, ResponseMessage response, List<RoleSet> value)
        {
            IsSuccess = isSuccess;
            StatusCode = statusCode;
            Response = response;
            Value = value;
        }
        public bool IsSuccess { get; set; }
        public ResponseMessage Response { get; set; }
        public List<RoleSet> Value { get; set; }
    }
}
