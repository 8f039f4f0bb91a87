/*
 * Aggregates everything read from the orchestration system: machine status, licence, performance,
 * role sets, virtual cameras, roles, cameras, settings, verification and the outcome of each set
 * or control command. Most members start as new instances or an empty list so they can be read
 * without null checks, while Status, VerificationFetchState, RoleSets, VirtualCameras and Roles
 * start null until set.
 */
using System.Collections.Generic;
using RoleSettingApp.Models.Middlewares;

namespace RoleSettingApp.Models.States;

public class McoState
{
    public MachineStatus Status { get; set; }
    public LicenseStatus LicenseStatus { get; set; } = new();
    public Performance Performance { get; set; } = new();
    public List<RoleSet>? RoleSets { get; set; }
    public List<VirtualCamera>? VirtualCameras { get; set; }
    public List<Role>? Roles { get; set; }
    public ActiveRoleSet ActiveRoleSet { get; set; } = new();
    public McoSettings Settings { get; set; } = new();
    public List<McoCamera> Cameras { get; set; } = [];
    public Verification Verification { get; set; } = new();
    public VerificationFetchStatus VerificationFetchState { get; set; }
    public ControlResult ActiveRoleResult { get; set; } = new();
    public SetCommandResult CamerasResult { get; set; } = new();
    public SetCommandResult OverheadCamerasResult { get; set; } = new();
    public SetCommandResult RoleSetsResult { get; set; } = new();
    public SetCommandResult VirtualCamerasResult { get; set; } = new();
    public SetCommandResult RolesResult { get; set; } = new();
    public SetCommandResult SettingsResult { get; set; } = new();
    public ControlResult StartResult { get; set; } = new();
    public ControlResult StopResult { get; set; } = new();
    public AdjustmentMethod AdjustmentMethod { get; set; } = new();
    public DisplayUnitSettings DisplayUnitSettings { get; set; } = new();

    public McoState()
    {
    }

    /// <summary>
    /// Copy constructor that reassigns every property from the source, so a new state object can be
    /// built and then have single members replaced. The copy is shallow: lists and nested objects
    /// are shared with the source, so changing them inside changes both. A null source leaves every
    /// initial value. A property added to the class must also be assigned here, or copies reset it
    /// to its initial value.
    /// </summary>
    public McoState(McoState? instance)
    {
        if (instance is not null)
        {
            Status = instance.Status;
            LicenseStatus = instance.LicenseStatus;
            Performance = instance.Performance;
            ActiveRoleResult = instance.ActiveRoleResult;
            RoleSets = instance.RoleSets;
            VirtualCameras = instance.VirtualCameras;
            Roles = instance.Roles;
            Settings = instance.Settings;
            Cameras = instance.Cameras;
            ActiveRoleSet = instance.ActiveRoleSet;
            Verification = instance.Verification;
            VerificationFetchState = instance.VerificationFetchState;
            CamerasResult = instance.CamerasResult;
            OverheadCamerasResult = instance.OverheadCamerasResult;
            RoleSetsResult = instance.RoleSetsResult;
            VirtualCamerasResult = instance.VirtualCamerasResult;
            RolesResult = instance.RolesResult;
            SettingsResult = instance.SettingsResult;
            StartResult = instance.StartResult;
            StopResult = instance.StopResult;
            AdjustmentMethod = instance.AdjustmentMethod;
            DisplayUnitSettings = instance.DisplayUnitSettings;
        }
    }
}
