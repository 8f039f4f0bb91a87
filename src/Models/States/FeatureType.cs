/*
 * The feature set the EdgeBox licence grants.
 */
namespace RoleSettingApp.Models.States;

public enum FeatureType
{
    None,
    Lite,
    Full
}
