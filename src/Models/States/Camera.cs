/*
 * Describes each tracking camera: its device type, connection details, position and orientation,
 * plus runtime state such as tally lamp, crop and running state that JsonIgnore keeps out of
 * serialized output. Small helper classes hold addresses, sub-device state and pan-tilt-zoom
 * values, and most offer DeepCopy to build independent copies. Camera itself offers Clone, which
 * shares nested objects, DeepCopy, which rebuilds them, and ValueEquals, which compares only
 * configured values. CloseUp and DeviceCameraSettingsEditedCamera are small standalone records.
 */
namespace RoleSettingApp.Models.States
{
    /// <summary>
    /// Each coordinate is nullable and starts null; Camera.ValueEquals treats two null values as
    /// equal.
    /// </summary>
    public class Position
    {
        public int?  X { get; set; }
        public int?  Y { get; set; }
        public int?  Z { get; set; }
    }

    /// <summary>
    /// Angles are nullable whole numbers that start null.
    /// </summary>
    public class Orientation
    {
        public int?  Roll { get; set; }
        public int?  Pitch { get; set; }
        public int?  Yaw { get; set; }
    }

    public class IpAddress
    {
        public string? V4 { get; set; }
        public string? V6 { get; set; }
        /// <summary>
        /// Returns a new address with the same strings; since strings are immutable, changing
        /// either copy afterwards leaves the other untouched.
        /// </summary>
        public IpAddress DeepCopy()
        {
            return new IpAddress
            {
                V4 = V4,
                V6 = V6
            };
        }
    }

    public class ConnectionInformation
    {
        public IpAddress? Address { get; set; }

        public bool IsGuest { get; set; }

        public int? PortNo { get; set; }

        public string? UserName { get; set; }

        public string? Password { get; set; }

        public string? MacAddress { get; set; }

        /// <summary>
        /// Live connection status, excluded from JSON and starting at None; DeepCopy still carries
        /// it over.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public RoleSettingApp.Models.States.CameraConnectionState? ConnectionState { get; set; } = RoleSettingApp.Models.States.CameraConnectionState.None;

        public string? ModelName { get; set; }

        /// <summary>
        /// Builds a fresh address through IpAddress.DeepCopy, or null when Address is null; the
        /// remaining values are copied as they are.
        /// </summary>
        public ConnectionInformation DeepCopy()
        {
            return new ConnectionInformation
            {
                Address = Address?.DeepCopy(),
                IsGuest = IsGuest,
                PortNo = PortNo,
                UserName = UserName,
                Password = Password,
                MacAddress = MacAddress,
                ConnectionState = ConnectionState,
                ModelName = ModelName
            };
        }
    }

    public class SubDeviceConnectionInformation
    {
        /// <summary>
        /// Starts at None; DeepCopy copies only this one value.
        /// </summary>
        public RoleSettingApp.Models.States.CameraConnectionState? ConnectionState { get; set; } = RoleSettingApp.Models.States.CameraConnectionState.None;

        public SubDeviceConnectionInformation DeepCopy()
        {
            return new SubDeviceConnectionInformation
            {
                ConnectionState = ConnectionState
            };
        }
    }

    public class DeviceType
    {
        public RoleSettingApp.Models.States.ConnectionDeviceType Type { get; set; }
    }

    /// <summary>
    /// Pan-tilt-zoom readings and limits for one camera kept as text, each starting as an empty
    /// string rather than null.
    /// </summary>
    public class PtzInfo
    {
        public int CameraId { get; set; }

        public string? Pan { get; set; } = string.Empty;

        public string? Tilt { get; set; } = string.Empty;

        public string? Zoom { get; set; } = string.Empty;

        public string? MinimumPan { get; set; } = string.Empty;

        public string? MinimumTilt { get; set; } = string.Empty;

        public string? MinimumZoom { get; set; } = string.Empty;

        public string? MaximumPan { get; set; } = string.Empty;

        public string? MaximumTilt { get; set; } = string.Empty;

        public string? MaximumZoom { get; set; } = string.Empty;

        public string? MaximumPanSpeed { get; set; } = string.Empty;

        public string? MaximumTiltSpeed { get; set; } = string.Empty;

        public string? MaximumZoomSpeed { get; set; } = string.Empty;

        /// <summary>
        /// Copies all thirteen values into a new instance; string values are immutable, so
        /// reassigning one on either instance never reaches the other.
        /// </summary>
        public PtzInfo DeepCopy()
        {
            return new PtzInfo
            {
                CameraId = CameraId,
                Pan = Pan,
                Tilt = Tilt,
                Zoom = Zoom,
                MinimumPan = MinimumPan,
                MinimumTilt = MinimumTilt,
                MinimumZoom = MinimumZoom,
                MaximumPan = MaximumPan,
                MaximumTilt = MaximumTilt,
                MaximumZoom = MaximumZoom,
                MaximumPanSpeed = MaximumPanSpeed,
                MaximumTiltSpeed = MaximumTiltSpeed,
                MaximumZoomSpeed = MaximumZoomSpeed,
            };
        }
    }

    /// <summary>
    /// A camera's configured identity, connection and placement plus runtime status.
    /// </summary>
    public class Camera : RoleSettingApp.Common.IValueComparable
    {
        /// <summary>
        /// Length limits for model name, host name, user name and password, kept as static
        /// read-only values.
        /// </summary>
        public static readonly int MaxModelNameLength = 15;
        public static readonly int MaxHostNameLength = 63;
        public static readonly int MaxUserNameLength = 15;
        public static readonly int MaxUserPasswordLength = 32;

        public int Id { get; set; }

        public RoleSettingApp.Models.States.DeviceType? DeviceType { get; set; }

        public RoleSettingApp.Models.States.ConnectionInformation? CameraConnectionInformation { get; set; }

        /// <summary>
        /// This and the other JsonIgnore properties below hold live status and are left out of
        /// serialized output.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public RoleSettingApp.Models.States.SubDeviceConnectionInformation? SubDeviceConnectionInformation { get; set; }

        /// <summary>
        /// Position and Orientation start as empty objects with null values, not as null.
        /// </summary>
        public RoleSettingApp.Models.States.Position? Position { get; set; } = new();

        public RoleSettingApp.Models.States.Orientation? Orientation { get; set; } = new();

        public int? VirtualCameraId { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public string? MacAddressFromDevice { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonIgnore]
        public CameraState State { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public FunctionRunningState RunningState { get; set; } = FunctionRunningState.Completed;

        [System.Text.Json.Serialization.JsonIgnore]
        public bool TallyLamp { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public RoleSettingApp.Models.States.TallyLampState TallyLampMode { get; set; } = RoleSettingApp.Models.States.TallyLampState.Preview;

        [System.Text.Json.Serialization.JsonIgnore]
        public bool Crop { get; set; } = false;

        /// <summary>
        /// Shallow copy: DeviceType, connection information, sub-device information, Position and
        /// Orientation are the same objects as in the source, so editing them through the clone
        /// also changes the original. DeepCopy gives an independent copy.
        /// </summary>
        public RoleSettingApp.Models.States.Camera Clone()
        {
            return new RoleSettingApp.Models.States.Camera
            {
                Id = Id,
                DeviceType = DeviceType,
                CameraConnectionInformation = CameraConnectionInformation,
                SubDeviceConnectionInformation = SubDeviceConnectionInformation,
                Position = Position,
                Orientation = Orientation,
                VirtualCameraId = VirtualCameraId,
                MacAddressFromDevice = MacAddressFromDevice,
                State = State,
                RunningState = RunningState,
                TallyLamp = TallyLamp,
                TallyLampMode = TallyLampMode,
                Crop = Crop
            };
        }

        /// <summary>
        /// Compares only configured values: Id, device type, address, guest flag, port, user name,
        /// password, position, orientation and virtual camera Id; runtime status, MAC address and
        /// model name are ignored. For Position and Orientation, null-conditional access makes a
        /// null object equal to one whose values are all null, for example a null Position equals a
        /// new Position with X, Y and Z unset. A non-Camera argument gives false.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            if (obj is RoleSettingApp.Models.States.Camera otherCamera
                && Id == otherCamera.Id
                && DeviceType?.Type == otherCamera.DeviceType?.Type
                && CameraConnectionInformation?.Address?.V4 == otherCamera.CameraConnectionInformation?.Address?.V4
                && CameraConnectionInformation?.Address?.V6 == otherCamera.CameraConnectionInformation?.Address?.V6
                && CameraConnectionInformation?.IsGuest == otherCamera.CameraConnectionInformation?.IsGuest
                && CameraConnectionInformation?.PortNo == otherCamera.CameraConnectionInformation?.PortNo
                && CameraConnectionInformation?.UserName == otherCamera.CameraConnectionInformation?.UserName
                && CameraConnectionInformation?.Password == otherCamera.CameraConnectionInformation?.Password
                && Position?.X == otherCamera.Position?.X
                && Position?.Y == otherCamera.Position?.Y
                && Position?.Z == otherCamera.Position?.Z
                && Orientation?.Roll == otherCamera.Orientation?.Roll
                && Orientation?.Pitch == otherCamera.Orientation?.Pitch
                && Orientation?.Yaw == otherCamera.Orientation?.Yaw
                && VirtualCameraId == otherCamera.VirtualCameraId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds new connection, sub-device, Position and Orientation objects so edits to the copy
        /// stay separate; a null nested object stays null. DeviceType is the one nested object
        /// still shared with the source.
        /// </summary>
        public RoleSettingApp.Models.States.Camera DeepCopy()
        {
            return new RoleSettingApp.Models.States.Camera
            {
                Id = Id,
                DeviceType = DeviceType,
                CameraConnectionInformation = CameraConnectionInformation?.DeepCopy(),
                SubDeviceConnectionInformation = SubDeviceConnectionInformation?.DeepCopy(),
                Position = Position == null ? null : new RoleSettingApp.Models.States.Position
                {
                    X = Position.X,
                    Y = Position.Y,
                    Z = Position.Z
                },
                Orientation = Orientation == null ? null : new RoleSettingApp.Models.States.Orientation
                {
                    Roll = Orientation.Roll,
                    Pitch = Orientation.Pitch,
                    Yaw = Orientation.Yaw
                },
                VirtualCameraId = VirtualCameraId,
                MacAddressFromDevice = MacAddressFromDevice,
                State = State,
                RunningState = RunningState,
                TallyLamp = TallyLamp,
                TallyLampMode = TallyLampMode,
                Crop = Crop
            };
        }
    }

    /// <summary>
    /// Carries a subset of Camera's properties; unlike Camera, Position has no initializer and
    /// starts null.
    /// </summary>
    public class DeviceCameraSettingsEditedCamera
    {
        public int Id { get; set; }

        public RoleSettingApp.Models.States.DeviceType? DeviceType { get; set; }

        public RoleSettingApp.Models.States.ConnectionInformation? CameraConnectionInformation { get; set; }

        public RoleSettingApp.Models.States.SubDeviceConnectionInformation? SubDeviceConnectionInformation { get; set; }

        public RoleSettingApp.Models.States.Position? Position { get; set; }
    }

    /// <summary>
    /// A single nullable close-up flag defaulting to false; ValueEquals gives false for null or
    /// other types, and two null flags count as equal.
    /// </summary>
    public class CloseUp : RoleSettingApp.Common.IValueComparable
    {
        public bool? Enabled { get; set; } = false;

        public bool ValueEquals(object obj)
        {
            if (obj is not null)
            {
                if (obj is RoleSettingApp.Models.States.CloseUp instance)
                {
                    return Enabled == instance.Enabled;
                }
            }
            return false;
        }
    }
}
