/*
 * Pairs one detected object with the IDs of the cameras whose target objects list it; the list
 * starts empty and AnalysisUtils fills it.
 */
using System.Collections.Generic;
using RoleSettingApp.Models.Middlewares;
using System.Diagnostics.CodeAnalysis;

namespace RoleSettingApp.ViewModels;

public class AnalysisDetectionObjectInformation
{
    [SetsRequiredMembers]
    public AnalysisDetectionObjectInformation(DetectionObject detectionObject)
    {
        DetectionObject = detectionObject;
    }

    public required DetectionObject DetectionObject { get; set; }
    public required List<int> CameraIds { get; set; } = new List<int>();
}
