/*
 * Keeps the latest analysis results in the store. When AnalysisFetchedAction arrives,
 * ReduceAnalysis writes the action's field-of-view, detection, target and visualization lists into
 * the state. Any other action returns a new AnalysisState built from the current one. The class
 * has no fields of its own, so the result depends only on the state and action passed in.
 */
using RoleSettingApp.Actions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using Redux;
using System.Collections.Generic;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// AnalysisReducer
    /// </summary>
    public class AnalysisReducer
    {
        /// <summary>
        /// Private so that Instance is the only object callers can use.
        /// </summary>
        private AnalysisReducer()
        {
        }

        /// <summary>
        /// シングルトン
        /// </summary>
        public static AnalysisReducer Instance { get; } = new AnalysisReducer();

        /// <summary>
        /// Reduce Analyze
        /// </summary>
        /// <param name="current">current state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        public AnalysisState ReduceAnalysis(AnalysisState current, IAction action)
        {
            // Only AnalysisFetchedAction changes data; every other action still yields a new
            // AnalysisState object built from the current one.
            return action switch
            {
                AnalysisFetchedAction current_action
                    => ReduceUpdateAnalysis(
                        current,
                        current_action.FieldOfViews,
                        current_action.DetectionObjects,
                        current_action.TargetObjects,
                        current_action.VisualizationDetections),
                _ => new AnalysisState(current)
            };
        }

        /// <summary>
        /// Analyze 更新
        /// </summary>
        /// <param name="current">current state</param>
        /// <param name="fieldOfViews">fieldOfViews</param>
        /// <param name="detectionObjects">detectionObjects</param>
        /// <param name="targetObjects">targetObjects</param>
        /// <param name="visualizationDetections">visualizationDetections</param>
        private AnalysisState ReduceUpdateAnalysis(AnalysisState current, List<FieldOfView> fieldOfViews, List<DetectionObject> detectionObjects, List<TargetObject> targetObjects, List<VisualizationDetection> visualizationDetections)
        {
            // The four lists are assigned onto the incoming state object first, and the returned
            // AnalysisState is then built from it, so the result carries the action's lists.
            current.FieldOfViews = fieldOfViews;
            current.DetectionObjects = detectionObjects;
            current.TargetObjects = targetObjects;
            current.VisualizationDetections = visualizationDetections;
            return new AnalysisState(current);
        }
    }
}
