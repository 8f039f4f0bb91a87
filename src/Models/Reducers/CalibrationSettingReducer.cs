/*
 * Turns dispatched actions into the next calibration settings state, keeping a saved copy (Stage,
 * NoTrackAreas, Calibration) beside an edit copy (ModStage, ModNoTrackAreas).
 * ReduceCalibrationSetting picks one private reducer per action type. Each reducer writes into the
 * incoming state and then, in most cases, returns a fresh CalibrationSettingState built from it.
 * Fetched or loaded settings reach the saved copy through CopyUtils.DeepCopy, field edits touch
 * only the edit copy, and the apply, reset and last-setting actions move values between the two
 * copies. HasDifference and StageHasDifference record whether the copies differ, as judged by the
 * state's DiffSetting.
 */
using System.Collections.Generic;
using System.Linq;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// Singleton reducer with no fields of its own; all state lives in the CalibrationSettingState
    /// passed in.
    /// </summary>
    public class CalibrationSettingReducer
    {
        /// <summary>
        /// Shared instance through which the store calls the reducer.
        /// </summary>
        public static CalibrationSettingReducer Instance { get; } = new();

        /// <summary>
        /// Private, so Instance is the only object of this class.
        /// </summary>
        private CalibrationSettingReducer() { }

        /// <summary>
        /// Entry point for the store: it matches the action's runtime type against the cases in
        /// order and delegates. An action type that is not listed falls to default.
        /// </summary>
        public CalibrationSettingState ReduceCalibrationSetting(CalibrationSettingState current, IAction action)
        {
            switch (action)
            {
                case MenuTabSelectChangedAction tabSelectChangedAction:
                    return ReduceIsCalibrationTabVisible(current, tabSelectChangedAction.SelectedTab);

                case SettingInformationFetchedAction settingInformationFetchedAction:
                    // A fetch without CalibrationSetting is treated as an empty settings object
                    // rather than skipped, so the saved values fall back to their defaults.
                    return ReduceLatestSettingInformation(current, settingInformationFetchedAction.CalibrationSetting ?? new CalibrationSettingState());

                case UpdateIsCameraMeasurementDialogOpenedAction updateIsCameraMeasurementDialogOpenedAction:
                    return ReduceIsCameraMeasurementDialogOpened(current, updateIsCameraMeasurementDialogOpenedAction.IsOpened);

                case StageAndNoTrackAreaSettingLoadFinishedAction stageAndNoTrackAreaSettingLoadFinishedAction:
                    // Wraps the loaded stage and no-track areas in a throwaway state so the
                    // reducer can read them the same way it reads a fetched setting.
                    return ReduceStageAndNoTrackAreaInformation(current, new CalibrationSettingState()
                    {
                        Stage = stageAndNoTrackAreaSettingLoadFinishedAction.Stage,
                        NoTrackAreas = stageAndNoTrackAreaSettingLoadFinishedAction.NoTrackAreas,
                    });

                case DeviceSettingLoadFinishedAction deviceSettingLoadFinishedAction:
                    // Only Calibration is filled in; the reducer reads nothing else from this
                    // wrapper.
                    return ReduceMarkerSettingInformation(current,
                            new CalibrationSettingState()
                            {
                                Calibration = deviceSettingLoadFinishedAction.Calibration,
                            }
                        );

                case DeleteModifySettingAction:
                    return DeleteModSetting(current);

                case ClickedGetLastCalibrationSettingButtonAction:
                    // Passes null, so ApplyLastSetting falls back to the saved Stage and
                    // NoTrackAreas already held in current.
                    return ApplyLastSetting(current, null);

                // Stage updates and no-track updates both commit the whole edit copy, not only the
                // part named by the action.
                case UpdateStageSettingsRequestedAction:
                    return ApplyModSetting(current);

                case UpdateNoTrackAreasRequestedAction:
                    return ApplyModSetting(current);

                case StageWidthUpdateAction stageWidthUpdateAction:
                    return ReduceModStageWidth(current, stageWidthUpdateAction.Width);

                case StageHeightUpdateAction stageHeightUpdateAction:
                    return ReduceModStageHeight(current, stageHeightUpdateAction.Height);

                case StageHorizontalOffsetUpdateAction stageHorizontalOffsetUpdateAction:
                    return ReduceModStageHorizontalOffset(current, stageHorizontalOffsetUpdateAction.HorizontalOffset);

                case StageVerticalOffsetUpdateAction stageVerticalOffsetUpdateAction:
                    return ReduceModStageVerticalOffset(current, stageVerticalOffsetUpdateAction.VerticalOffset);

                case AnalysisFetchedAction analysisFetchedAction:
                    // Analysis results overwrite the saved values but leave the edit copy as it
                    // is.
                    return ReduceUpdateStageAndNoTrackAreas(current, analysisFetchedAction.Stage, analysisFetchedAction.NoTrackAreas);

                case NoTrackAreaShapeUpdateAction noTrackAreaShapeUpdateAction:
                    return ReduceModNoTrackAreaShape(current, noTrackAreaShapeUpdateAction.Id, noTrackAreaShapeUpdateAction.Shape);

                case NoTrackAreaWidthUpdateAction noTrackAreaWidthUpdateAction:
                    return ReduceModNoTrackAreaWidth(current, noTrackAreaWidthUpdateAction.Id, noTrackAreaWidthUpdateAction.Width);

                case NoTrackAreaHeightUpdateAction noTrackAreaHeightUpdateAction:
                    return ReduceModNoTrackAreaHeight(current, noTrackAreaHeightUpdateAction.Id, noTrackAreaHeightUpdateAction.Height);

                case NoTrackAreaHorizontalOffsetUpdateAction noTrackAreaHorizontalOffsetUpdateAction:
                    return ReduceModNoTrackAreaHorizontalOffset(current, noTrackAreaHorizontalOffsetUpdateAction.Id, noTrackAreaHorizontalOffsetUpdateAction.HorizontalOffset);

                case NoTrackAreaVerticalOffsetUpdateAction noTrackAreaVerticalOffsetUpdateAction:
                    return ReduceModNoTrackAreaVerticalOffset(current, noTrackAreaVerticalOffsetUpdateAction.Id, noTrackAreaVerticalOffsetUpdateAction.VerticalOffset);

                case CalibrationCameraListRowSelectedAction calibrationCameraListRowSelectedAction:
                    return ReduceSelectedCamera(current, calibrationCameraListRowSelectedAction.IsOverheadCamera);

                case BaselineDistanceUpdateAction baselineDistanceUpdateAction:
                    return ReduceBaselineDistance(current, baselineDistanceUpdateAction.Distance);

                case FloorMarkerIdUpdateAction floorMarkerIdUpdateAction:
                    return ReduceFloorMarkerId(current, floorMarkerIdUpdateAction.FloorMarkerId);

                case FlipModeUpdateAction flipModeUpdateAction:
                    return ReduceFlipMode(current, flipModeUpdateAction.FlipMode);

                default:
                    // Unknown actions still yield a new instance built from current.
                    return new CalibrationSettingState(current);
            }
        }

        /// <summary>
        /// Sets the flag only when the calibration tab is the one selected; any other tab clears
        /// it.
        /// </summary>
        private CalibrationSettingState ReduceIsCalibrationTabVisible(CalibrationSettingState current, MenuTab selectadTab)
        {
            current.IsCalibrationTabVisible = selectadTab == MenuTab.Calibration;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceIsCameraMeasurementDialogOpened(CalibrationSettingState current, bool isOpened)
        {
            current.IsCameraMeasurementDialogOpened = isOpened;
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Stores a fetched setting as the saved copy. It also becomes the edit copy, but only when
        /// that cannot disturb an edit in progress.
        /// </summary>
        private CalibrationSettingState ReduceLatestSettingInformation(CalibrationSettingState current, CalibrationSettingState lastSetting)
        {

            // 差分有無判定
            current.StageHasDifference = current.DiffSetting<Stage>(current.Stage, lastSetting.Stage);

            // Must follow the StageHasDifference check above, which compares against the old Stage
            // before it is replaced. Each value is deep copied, so the state shares no objects
            // with lastSetting.
            current.Stage = CopyUtils.DeepCopy<Stage>(lastSetting.Stage) ?? new Stage();
            current.NoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(CopyUtils.DeepCopy<List<NoTrackArea>>(lastSetting.NoTrackAreas));
            current.Calibration.Markers = CopyUtils.DeepCopy<List<Marker>>(lastSetting.Calibration.Markers) ?? new List<Marker>();
            current.Calibration.Cameras = CopyUtils.DeepCopy<List<CalibrationCamera>>(lastSetting.Calibration.Cameras) ?? new List<CalibrationCamera>();
            current.Calibration.OverheadCameras = CopyUtils.DeepCopy<List<CalibrationCamera>>(lastSetting.Calibration.OverheadCameras) ?? new List<CalibrationCamera>();
            current.Calibration.CalibrationResult = CopyUtils.DeepCopy<CalibrationResult>(lastSetting.Calibration.CalibrationResult) ?? new CalibrationResult();

            // While the calibration tab is shown the user may be editing ModStage and
            // ModNoTrackAreas, so they are refreshed only when the tab is hidden.
            if (!current.IsCalibrationTabVisible)
            {
                current.ModStage = CopyUtils.DeepCopy<Stage>(lastSetting.Stage) ?? new Stage();
                current.ModNoTrackAreas = CopyUtils.DeepCopy<List<NoTrackArea>>(lastSetting.NoTrackAreas) ?? new List<NoTrackArea>();
            }

            // Likewise, the baseline distance, floor marker id and flip mode edited in the camera
            // measurement dialog are kept as they are while the dialog is open.
            if (!current.IsCameraMeasurementDialogOpened)
            {
                current.Calibration.BaselineDistance = lastSetting.Calibration.BaselineDistance;
                current.Calibration.FloorMarkerId = lastSetting.Calibration.FloorMarkerId;
                current.Calibration.FlipMode = lastSetting.Calibration.FlipMode;
            }

            // Guarantees that a marker with Id 1 exists; if the fetched list lacks it, one is
            // added at position (0, 0, 0). For example, markers with Ids 2 and 3 become Ids 2, 3
            // and 1.
            if(!current.Calibration.Markers.Any(m => m.Id == 1))
            {
                current.Calibration.Markers.Add(new Marker { Id = 1, Position = new Position { X = 0, Y = 0, Z = 0 } });
            }

            // 差分有無判定状態を更新
            current.HasDifference = CheckLastSettingDifference(current);

            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Takes the loaded stage and no-track settings as both the saved copy and the edit copy.
        /// Each is deep copied separately, so editing one does not change the other. HasDifference
        /// is cleared because the two copies now match.
        /// </summary>
        private CalibrationSettingState ReduceStageAndNoTrackAreaInformation(CalibrationSettingState current, CalibrationSettingState settings)
        {
            current.Stage = CopyUtils.DeepCopy(settings.Stage) ?? new Stage();
            current.NoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(CopyUtils.DeepCopy(settings.NoTrackAreas));
            current.ModStage = CopyUtils.DeepCopy(settings.Stage) ?? new Stage();
            current.ModNoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(CopyUtils.DeepCopy(settings.NoTrackAreas));
            current.HasDifference = false;

            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Replaces all calibration values from a device setting load. Unlike the fetch path, it
        /// overwrites the dialog fields unconditionally and does not touch the stage, the no-track
        /// areas or HasDifference.
        /// </summary>
        private CalibrationSettingState ReduceMarkerSettingInformation(CalibrationSettingState current, CalibrationSettingState settings)
        {
            current.Calibration.BaselineDistance = settings.Calibration.BaselineDistance;
            current.Calibration.FloorMarkerId = settings.Calibration.FloorMarkerId;
            current.Calibration.FlipMode = settings.Calibration.FlipMode;
            current.Calibration.Markers = CopyUtils.DeepCopy(settings.Calibration.Markers) ?? new List<Marker>();
            current.Calibration.Cameras = CopyUtils.DeepCopy(settings.Calibration.Cameras) ?? new List<CalibrationCamera>();
            current.Calibration.OverheadCameras = CopyUtils.DeepCopy(settings.Calibration.OverheadCameras) ?? new List<CalibrationCamera>();
            current.Calibration.CalibrationResult = CopyUtils.DeepCopy(settings.Calibration.CalibrationResult) ?? new CalibrationResult();

            // Same Id 1 marker guarantee as for fetched settings.
            if (!current.Calibration.Markers.Any(m => m.Id == 1))
            {
                current.Calibration.Markers.Add(new Marker { Id = 1, Position = new Position { X = 0, Y = 0, Z = 0 } });
            }

            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Resets the edit copy to lastSetting, or to the saved copy when lastSetting is null, then
        /// recomputes HasDifference against the saved copy.
        /// </summary>
        private CalibrationSettingState ApplyLastSetting(CalibrationSettingState current, CalibrationSettingState? lastSetting)
        {
            current.ModStage = CopyUtils.DeepCopy(lastSetting?.Stage ?? current.Stage) ?? new Stage();
            current.ModNoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(CopyUtils.DeepCopy(lastSetting?.NoTrackAreas ?? current.NoTrackAreas));
            current.HasDifference = CheckLastSettingDifference(current);
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Commits the edit copy as the saved copy.
        /// </summary>
        private CalibrationSettingState ApplyModSetting(CalibrationSettingState current)
        {
            // Checked before Stage is overwritten; afterwards it would compare the edit copy with
            // itself.
            current.StageHasDifference = current.DiffSetting<Stage>(current.Stage, current.ModStage);
            current.Stage = CopyUtils.DeepCopy(current.ModStage) ?? new Stage();
            current.NoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(CopyUtils.DeepCopy(current.ModNoTrackAreas));
            // The saved copy and the edit copy now hold the same values, so nothing is pending.
            current.HasDifference = false;
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Discards pending edits by copying the saved values back into the edit copy.
        /// </summary>
        private CalibrationSettingState DeleteModSetting(CalibrationSettingState current)
        {
            current.ModStage = CopyUtils.DeepCopy(current.Stage) ?? new Stage();
            current.ModNoTrackAreas = CopyUtils.DeepCopy(current.NoTrackAreas) ?? new List<NoTrackArea>();
            current.HasDifference = false;
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Stage field edits change only ModStage, in place; the saved Stage stays untouched until
        /// ApplyModSetting commits it.
        /// </summary>
        private CalibrationSettingState ReduceModStageWidth(CalibrationSettingState current, int value)
        {
            current.ModStage.Width = value;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceModStageHeight(CalibrationSettingState current, int value)
        {
            current.ModStage.Height = value;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceModStageHorizontalOffset(CalibrationSettingState current, int value)
        {
            current.ModStage.HorizontalOffset = value;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceModStageVerticalOffset(CalibrationSettingState current, int value)
        {
            current.ModStage.VerticalOffset = value;
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Copies the four stage fields into the existing saved Stage object and stores
        /// noTrackAreas as given, without a deep copy or normalizing.
        /// </summary>
        private CalibrationSettingState ReduceUpdateStageAndNoTrackAreas(CalibrationSettingState current, Stage stage, List<NoTrackArea> noTrackAreas)
        {
            current.Stage.Width = stage.Width;
            current.Stage.Height = stage.Height;
            current.Stage.HorizontalOffset = stage.HorizontalOffset;
            current.Stage.VerticalOffset = stage.VerticalOffset;
            current.NoTrackAreas = noTrackAreas;

            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Upserts by Id in the edit list. An unknown Id adds a new area with only Shape set and
        /// its other fields at their defaults; a known Id changes that area in place. Either way,
        /// ModNoTrackAreas is replaced by a new list holding the same items.
        /// </summary>
        private CalibrationSettingState ReduceModNoTrackAreaShape(CalibrationSettingState current, int id, Shape value)
        {
            var noTrackAreas = current.ModNoTrackAreas;
            var target = noTrackAreas.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                noTrackAreas.Add(new NoTrackArea { Id = id, Shape = value });

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            else
            {
                target.Shape = value;

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Same upsert as for the shape, but when the area already has this width it returns
        /// current itself, without a new list or a new state. For example, area 2 with Width 50 and
        /// an update to 50 ends at the early return; an update to 60 sets Width to 60 and builds a
        /// new list.
        /// </summary>
        private CalibrationSettingState ReduceModNoTrackAreaWidth(CalibrationSettingState current, int id, int value)
        {
            var noTrackAreas = current.ModNoTrackAreas;
            var target = noTrackAreas.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                noTrackAreas.Add(new NoTrackArea { Id = id, Width = value });

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            else
            {
                if (target.Width == value)
                {
                    return current;
                }

                target.Width = value;

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Same pattern for the height, including the early return of current when the value is
        /// unchanged.
        /// </summary>
        private CalibrationSettingState ReduceModNoTrackAreaHeight(CalibrationSettingState current, int id, int value)
        {
            var noTrackAreas = current.ModNoTrackAreas;
            var target = noTrackAreas.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                noTrackAreas.Add(new NoTrackArea { Id = id, Height = value });

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            else
            {
                if (target.Height == value)
                {
                    return current;
                }

                target.Height = value;

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Same pattern for HorizontalOffset.
        /// </summary>
        private CalibrationSettingState ReduceModNoTrackAreaHorizontalOffset(CalibrationSettingState current, int id, int value)
        {
            var noTrackAreas = current.ModNoTrackAreas;
            var target = noTrackAreas.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                noTrackAreas.Add(new NoTrackArea { Id = id, HorizontalOffset = value });

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            else
            {
                if (target.HorizontalOffset == value)
                {
                    return current;
                }

                target.HorizontalOffset = value;

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Same pattern for VerticalOffset.
        /// </summary>
        private CalibrationSettingState ReduceModNoTrackAreaVerticalOffset(CalibrationSettingState current, int id, int value)
        {
            var noTrackAreas = current.ModNoTrackAreas;
            var target = noTrackAreas.FirstOrDefault(r => r.Id == id);
            if (target == null)
            {
                noTrackAreas.Add(new NoTrackArea { Id = id, VerticalOffset = value });

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            else
            {
                if (target.VerticalOffset == value)
                {
                    return current;
                }

                target.VerticalOffset = value;

                current.ModNoTrackAreas = new List<NoTrackArea>(noTrackAreas);
            }
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Dialog field edits write straight into Calibration; there is no separate edit copy for
        /// them.
        /// </summary>
        private CalibrationSettingState ReduceBaselineDistance(CalibrationSettingState current, int value)
        {
            current.Calibration.BaselineDistance = value;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceFloorMarkerId(CalibrationSettingState current, int value)
        {
            current.Calibration.FloorMarkerId = value;
            return new CalibrationSettingState(current);
        }

        private CalibrationSettingState ReduceFlipMode(CalibrationSettingState current, FlipMode value)
        {
            current.Calibration.FlipMode = value;
            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Records whether the selected camera row belongs to the overhead list.
        /// </summary>
        private CalibrationSettingState ReduceSelectedCamera(CalibrationSettingState current, bool isOverheadCamera)
        {
            current.IsOverheadCamera = isOverheadCamera;

            return new CalibrationSettingState(current);
        }

        /// <summary>
        /// Returns true when the edit copy differs from the saved copy in the stage or in the
        /// no-track areas; either difference alone is enough. Both area lists are normalized first
        /// so they are compared in the same form.
        /// </summary>
        private bool CheckLastSettingDifference(CalibrationSettingState current)
        {
            var result = false;

            var currentModNoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(current.ModNoTrackAreas);
            var currentNoTrackAreas = CalibrationSettingState.NormalizeNoTrackAreas(current.NoTrackAreas);

            if (current.DiffSetting<Stage>(current.ModStage, current.Stage))
            {
                result = true;
            }
            if (current.DiffSetting<List<NoTrackArea>>(currentModNoTrackAreas, currentNoTrackAreas))
            {
                result = true;
            }

            return result;
        }
    }
}
