/*
 * Bundles the analysis results shown on screen: fields of view, detections, targets and visualized
 * detections, each starting as an empty list.
 */
namespace RoleSettingApp.Models.States
{
    public class AnalysisState
    {
        public System.Collections.Generic.List<RoleSettingApp.Models.Middlewares.FieldOfView> FieldOfViews { get; set; } = new();

        public System.Collections.Generic.List<RoleSettingApp.Models.Middlewares.DetectionObject> DetectionObjects { get; set; } = new();

        public System.Collections.Generic.List<RoleSettingApp.Models.Middlewares.TargetObject> TargetObjects { get; set; } = new();

        public System.Collections.Generic.List<RoleSettingApp.Models.States.VisualizationDetection> VisualizationDetections { get; set; } = new();

        public AnalysisState()
        {
        }
        /// <summary>
        /// Copies list references, not list contents, so the new state shares all four lists with
        /// the source; a null source leaves four fresh empty lists.
        /// </summary>
        public AnalysisState(RoleSettingApp.Models.States.AnalysisState instance)
        {
            if (instance is not null)
            {
                FieldOfViews = instance.FieldOfViews;
                DetectionObjects = instance.DetectionObjects;
                TargetObjects = instance.TargetObjects;
                VisualizationDetections = instance.VisualizationDetections;
            }
        }
    }
}
