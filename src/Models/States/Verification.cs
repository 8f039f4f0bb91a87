/*
 * Holds verification results as a list of items. Each item has an id, name, status, a measured
 * distance and angle, and a recommended minimum and maximum, all numbers nullable.
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.States;

public class Verification
{
    public List<VerificationItem> VerificationItems { get; set; } = [];
}

public class VerificationItem
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public Result? Result { get; set; }
    public Recommended? Recommended { get; set; }
    public VerificationStatus? Status { get; set; }
}

public class Result
{
    public double? Distance { get; set; }
    public double? Angle { get; set; }
}

public class Recommended
{
    public double? Minimum { get; set; }
    public double? Maximum { get; set; }
}
