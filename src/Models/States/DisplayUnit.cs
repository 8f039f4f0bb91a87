/*
 * The unit lengths are shown in; Metric is another name of Meter.
 */
namespace RoleSettingApp.Models.States;

public enum DisplayUnit
{
    Meter,
    Inch,
    Metric = Meter
}
