using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

/// <summary>
/// Visualization detection data.
/// </summary>
public class VisualizationDetection
{
    /// <summary>
    /// Camera id
    /// </summary>
    public int CameraId { get; set; }
    /// <summary>
    /// Detection target data
    /// </summary>
    public List<DetectionData>? Objects { get; set; }
}

/// <summary>
/// Detection data
/// </summary>
public class DetectionData
{
    /// <summary>
    /// Detection target id
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Detection box
    /// </summary>
    public DetectionDataBox Box { get; set; } = new();
    /// <summary>
    /// Score
    /// </summary>
    public DetectionDataScore Score { get; set; } = new();
}

/// <summary>
/// Detection box
/// </summary>
public class DetectionDataBox
{
    /// <summary>
    /// X coordinate
    /// </summary>
    public double X { get; set; }
    /// <summary>
    /// Y coordinate
    /// </summary>
    public double Y { get; set; }
    /// <summary>
    /// Width
    /// </summary>
    public double Width { get; set; }
    /// <summary>
    /// Height
    /// </summary>
    public double Height { get; set; }
}

/// <summary>
/// Score
/// </summary>
public class DetectionDataScore
{
    /// <summary>
    /// Detection level
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// Status
    /// </summary>
    public DetectionStatus? Status { get; set; }
}
