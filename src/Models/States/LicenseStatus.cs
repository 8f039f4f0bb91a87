/*
 * Holds licence state: a status type, a model type, a feature type and optional start and end
 * dates. A new instance reads as not registered with no model or feature, and both dates stay null
 * until set.
 */
using System;

namespace RoleSettingApp.Models.States;

public class LicenseStatus
{
    /// <summary>
    /// License status
    /// </summary>
    public LicenseStatusType LicenseStatusType { get; set; } = LicenseStatusType.NotRegistered;

    /// <summary>
    /// License model
    /// </summary>
    public LicenseModelType LicenseModelType { get; set; } = LicenseModelType.None;

    /// <summary>
    /// License Start date
    /// </summary>
    public DateTime? LicenseStartDate { get; set; }

    /// <summary>
    /// License End date
    /// </summary>
    public DateTime? LicenseEndDate { get; set; }

    /// <summary>
    /// FeatureType
    /// </summary>
    public FeatureType FeatureType { get; set; } = FeatureType.None;
}
