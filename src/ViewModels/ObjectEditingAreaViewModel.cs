/*
 * Turns calibration state from the Redux store into drawable canvas items and axis labels. Each
 * relevant state change, or a canvas resize, runs UpdateCanvas. It computes a world-space bounding
 * box in meters, picks a zoom that fits it into the canvas, and redoes both once if any
 * no-tracking area had to be enlarged to fit its label. It then rebuilds Items with positions
 * relative to the box's top-left corner. Finally it builds the X and Y tick labels.
 * ComputeBoundingBox stores the grid index of the world origin in _xOriginLine and _yOriginLine,
 * and the label builders read those values, so bounds must be computed before labels are made.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RichCanvas;
using RoleSettingApp.Common;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
    public class ObjectEditingAreaViewModel : BindableBase
    {
        private const double FeetToMeter = 0.3048;
        /// <summary>
        /// In non-meter mode one grid step spans four feet, which ApplyDisplayUnit turns into
        /// 1.2192 m per step and a label increment of 48.
        /// </summary>
        private const int FeetPerGridStep = 4;

        private readonly IStore<State> _store;

        private ObservableCollection<Drawable> _items;
        private ObservableCollection<Drawable> _xLabelItems;
        private ObservableCollection<Drawable> _yLabelItems;
        private ObservableCollection<string> _xAxisValuesDisplay;
        private ObservableCollection<string> _yAxisValuesDisplay;
        private DelegateCommand<ActualSize> _onCanvasSizeChanged;

        /// <summary>
        /// Grid-step counts from the bounding box's left and top edges to world zero;
        /// ComputeBoundingBox writes them and XLabelCreate/YLabelCreate use them to make the tick
        /// at world zero read 0.
        /// </summary>
        private int _xOriginLine = 0;
        private int _yOriginLine = 0;

        /// <summary>
        /// Canvas units per meter before zoom; every world coordinate in meters is multiplied by
        /// this when placed on the canvas.
        /// </summary>
        private readonly int _objScale = 64;
        private readonly int _labelSize = 30;
        private readonly int _labelSpece = 24;
        private readonly int _labelAreaSize = 32;
        private readonly int _labelStartPos = 1;
        private readonly int _objectNameSizeBase = 18; // 表示上の最小NameLabel横幅

        /// <summary>
        /// Camera and marker sizes are on-screen sizes; the item builders divide them by the zoom
        /// so the icons keep this size at any zoom.
        /// </summary>
        private readonly Size _cameraSize = new Size(50.0, 36.0);
        private readonly Size _markerSize = new Size(48.0, 48.0);
        /// <summary>
        /// Placeholder until ChangeCanvasSize reports the real view size minus the label strip.
        /// </summary>
        private Size _canvasSize = new Size(750.0, 650.0);

        private BoundingBox _bounds = new BoundingBox();
        /// <summary>
        /// Current zoom of the canvas; UpdateCanvas replaces it with the fitted value, and
        /// GetPositionBounds reads it to size icons.
        /// </summary>
        private double _cnvScale = 0.5;
        private DisplayUnit _displayUnit;
        private double _gridStepMeters = 1.0;
        private int _gridStepDisplayValue = 1;
        /// <summary>
        /// Matches the meter grid: one meter times _objScale.
        /// </summary>
        private float _gridSpacing = 1 * 64;

        public ObjectEditingAreaViewModel(IStore<State> store)
        {
            _store = store;
            _items = new ObservableCollection<Drawable>();
            _xLabelItems = new ObservableCollection<Drawable>();
            _yLabelItems = new ObservableCollection<Drawable>();
            _xAxisValuesDisplay = new ObservableCollection<string>();
            _yAxisValuesDisplay = new ObservableCollection<string>();
            ApplyDisplayUnit(DisplayUnit.Meter);

            // Anonymous types compare by value, so only a change in one of these fields triggers a
            // redraw; the list fields compare by reference, so a new list instance counts as a
            // change even with equal contents.
            _store.DistinctUntilChanged(state => new
            {
                state.ApplicationState.MenuTabSelected,
                state.ApplicationState.IsCameraMeasurementDialogOpened,
                state.McoState.DisplayUnitSettings.DisplayUnit,
                state.CalibrationSettingState.ModStage.Width,
                state.CalibrationSettingState.ModStage.Height,
                state.CalibrationSettingState.ModStage.HorizontalOffset,
                state.CalibrationSettingState.ModStage.VerticalOffset,
                state.CalibrationSettingState.ModNoTrackAreas,
                state.CalibrationSettingState.Calibration.Markers,
                state.DeviceState.Cameras,
                state.DeviceState.OverheadCameras
            }).Subscribe(state => UpdateCanvas(state.CalibrationSettingState, state.DeviceState.Cameras, state.DeviceState.OverheadCameras, _cnvScale, state.ApplicationState.MenuTabSelected, state.ApplicationState.IsCameraMeasurementDialogOpened, state.McoState.DisplayUnitSettings.DisplayUnit));
        }

        public DisplayUnit DisplayUnit
        {
            get { return _displayUnit; }
            private set { SetProperty(ref _displayUnit, value); }
        }

        public float GridSpacing
        {
            get { return _gridSpacing; }
            private set { SetProperty(ref _gridSpacing, value); }
        }

        public double Scale
        {
            get { return _cnvScale; }
            set { SetProperty(ref _cnvScale, value); }
        }

        public Size CanvasSize
        {
            get { return _canvasSize; }
            set { SetProperty(ref _canvasSize, value); }
        }

        public ObservableCollection<string> XAxisValuesDisplay
        {
            get { return _xAxisValuesDisplay; }
            set { SetProperty(ref _xAxisValuesDisplay, value); }
        }

        public ObservableCollection<string> YAxisValuesDisplay
        {
            get { return _yAxisValuesDisplay; }
            set { SetProperty(ref _yAxisValuesDisplay, value); }
        }

        public ObservableCollection<Drawable> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public ObservableCollection<Drawable> XLabelItems
        {
            get { return _xLabelItems; }
            set { SetProperty(ref _xLabelItems, value); }
        }

        public ObservableCollection<Drawable> YLabelItems
        {
            get { return _yLabelItems; }
            set { SetProperty(ref _yLabelItems, value); }
        }

        public DelegateCommand<ActualSize> OnCanvasSizeChanged
        {
            // Created lazily on first access and then reused, so the view always binds to the same
            // command instance.
            get { return _onCanvasSizeChanged ?? (_onCanvasSizeChanged = new DelegateCommand<ActualSize>(ChangeCanvasSize)); }
        }

        /// <summary>
        /// ビューポートサイズからズーム倍率を計算し、小数第3位に丸めた値を返却
        /// </summary>
        private static double CalcOptimalScale(BoundingBox bbox, double objscale, Size cnvSize)
        {
            // A zero extent is replaced by 1 m to avoid dividing by zero. Example: a 10 × 8 m box
            // on a 750 × 650 canvas gives 750/640 = 1.172 and 650/512 = 1.270, so the smaller
            // value, 1.172, is used and the box fits both ways.
            double width = bbox.MaxX - bbox.MinX == 0.0 ? 1.0 : bbox.MaxX - bbox.MinX;
            double height = bbox.MaxY - bbox.MinY == 0.0 ? 1.0 : bbox.MaxY - bbox.MinY;
            double xScale = cnvSize.Width / (width * objscale);
            double yScale = cnvSize.Height / (height * objscale);

            return System.Math.Round(System.Math.Min(xScale, yScale), 3);
        }

        private static double Diagonal(double width, double height)
        {
            return System.Math.Sqrt((width * width) + (height * height));
        }

        private static double FloorToStep(double value, double step)
        {
            // The tiny epsilon keeps a value that is a hair below a multiple from dropping a whole
            // step. For example, 2.9999999 with step 1 floors to 3, not 2, while -3.5 still floors
            // to -4.
            var epsilon = step * 0.000001;
            return System.Math.Floor((value + epsilon) / step) * step;
        }

        private void ApplyDisplayUnit(DisplayUnit unit)
        {
            DisplayUnit = unit;

            if (unit == DisplayUnit.Meter)
            {
                _gridStepMeters = 1.0;
                _gridStepDisplayValue = 1;
            }
            else
            {
                // 4 × 0.3048 = 1.2192 m per grid step, and the step is labelled in inches (4 × 12
                // = 48).
                _gridStepMeters = FeetPerGridStep * FeetToMeter;
                _gridStepDisplayValue = FeetPerGridStep * 12;
            }

            // Canvas units between grid lines before zoom: 64 in meter mode, about 78.03
            // otherwise.
            GridSpacing = (float)(_objScale * _gridStepMeters);
        }

        private BoundingBox ComputeBoundingBox(Stage stage, List<NoTrackArea> noTrackAreas, List<Camera> cameras, List<Marker> markers, double stepMeters)
        {
            // Two meters of margin in world units on every side, so no object touches the canvas
            // edge.
            var padding = 2;

            var rects = new List<BoundingBox>();

            rects.Add(GetStageBounds(stage));
            rects.AddRange(noTrackAreas.Where(a => a.Shape != Shape.None).Select(GetNoTrackAreaBounds));
            // Cameras can be rotated, so their icon diagonal (about 61.6 px for 50 × 36) is used
            // for both extents, so a rotated icon still fits inside the box.
            rects.AddRange(cameras.Where(c => c.Position?.X != null && c.Position?.Y != null).Select(c => GetPositionBounds(c.Position, Diagonal(_cameraSize.Width, _cameraSize.Height), Diagonal(_cameraSize.Width, _cameraSize.Height))));
            rects.AddRange(markers.Where(m => m.Position?.X != null && m.Position?.Y != null).Select(m => GetPositionBounds(m.Position, _markerSize.Width, _markerSize.Height)));

            if (rects.Count == 0)
            {
                return new BoundingBox();
            }

            // The stage box always contains world zero, so minX and minY here are at most -2 and
            // maxX and maxY at least 2.
            var minX = rects.Min(r => r.MinX) - padding;
            var minY = rects.Min(r => r.MinY) - padding;
            var maxX = rects.Max(r => r.MaxX) + padding;
            var maxY = rects.Max(r => r.MaxY) + padding;

            // Only the minimum edges are snapped down to a grid step, so that grid lines drawn
            // from the box's corner land on whole steps of world coordinates.
            minX = FloorToStep(minX, stepMeters);
            minY = FloorToStep(minY, stepMeters);

            // Because minX is at most -2, this is the number of steps from the left edge to world
            // zero. For example, minX = -3.5 m in meter mode floors to -4, giving an origin line
            // of 4.
            _xOriginLine = (int)System.Math.Round(System.Math.Abs(minX / stepMeters));
            _yOriginLine = (int)System.Math.Round(System.Math.Abs(minY / stepMeters));

            return new BoundingBox() { MinX = minX, MinY = minY, MaxX = maxX, MaxY = maxY, };
        }

        private BoundingBox GetStageBounds(Stage stage)
        {
            // Each value is converted from centimeters to meters and clamped to the unit-specific
            // limits, the same way CreateStageItem places the stage, so the box and the drawn
            // stage agree.
            var valueRange = CalibrationParameterResolver.Resolve(DisplayUnit);
            var left = System.Math.Clamp(stage.HorizontalOffset.CmToM(), valueRange.HorizontalOffsetMin, valueRange.HorizontalOffsetMax);
            var top = System.Math.Clamp(stage.VerticalOffset.CmToM(), valueRange.VerticalOffsetMin, valueRange.VerticalOffsetMax);
            var width = System.Math.Clamp(stage.Width.CmToM(), valueRange.WidthMin, valueRange.WidthMax);
            var height = System.Math.Clamp(stage.Height.CmToM(), valueRange.HeightMin, valueRange.HeightMax);

            // The stage box is stretched to include world zero, which keeps the origin on screen
            // even if the stage is offset away from it.
            return new BoundingBox()
            {
                MinX = System.Math.Min(left, 0.0),
                MinY = System.Math.Min(top, 0.0),
                MaxX = System.Math.Max(left + width, 0.0),
                MaxY = System.Math.Max(top + height, 0.0),
            };
        }

        private BoundingBox GetNoTrackAreaBounds(NoTrackArea area)
        {
            var valueRange = CalibrationParameterResolver.Resolve(DisplayUnit);
            var left = System.Math.Clamp(area.HorizontalOffset.CmToM(), valueRange.HorizontalOffsetMin, valueRange.HorizontalOffsetMax);
            var top = System.Math.Clamp(area.VerticalOffset.CmToM(), valueRange.VerticalOffsetMin, valueRange.VerticalOffsetMax);
            var right = left + (System.Math.Clamp(area.Width.CmToM(), valueRange.WidthMin, valueRange.WidthMax));
            var bottom = top + (System.Math.Clamp(area.Height.CmToM(), valueRange.HeightMin, valueRange.HeightMax));

            return new BoundingBox() { MinX = left, MinY = top, MaxX = right, MaxY = bottom };
        }

        private BoundingBox GetPositionBounds(Position pos, double width, double height)
        {
            // Callers only pass positions whose X and Y are both set.
            var posX = pos.X.Value.CmToM();
            var posY = pos.Y.Value.CmToM();

            // Half the icon's on-screen size is divided by the current zoom and by the canvas
            // units per meter, which gives a margin in meters. Example: a 48 px marker at zoom 0.5
            // adds 24 / 0.5 / 64 = 0.75 m on each side.
            var addtitionalWidth = width / 2 / Scale / _objScale;
            var additinalHeight = height / 2 / Scale / _objScale;

            return new BoundingBox()
            {
                MinX = posX - addtitionalWidth,
                MinY = posY - additinalHeight,
                MaxX = posX + addtitionalWidth,
                MaxY = posY + additinalHeight,
            };
        }

        private void UpdateCanvas(CalibrationSettingState calibrationState, List<Camera> cameras, List<Camera> overheadCameras, double currentScale, MenuTab menuTab, bool isDialogOpened, DisplayUnit displayUnit)
        {
            // The unit is applied before the tab check, so the grid spacing and label step stay
            // current even while the calibration canvas is hidden.
            ApplyDisplayUnit(displayUnit);

            // Nothing is recomputed unless the Calibration tab is shown and the measurement dialog
            // is closed; Items keeps its last content.
            if (menuTab != MenuTab.Calibration || isDialogOpened)
            {
                return;
            }

            // Both camera kinds count toward the bounds, but they are passed separately to
            // TransformItems so each kind gets its own item type.
            List<Camera> allCameras = cameras.Concat(overheadCameras).ToList();

            // ここから _items に格納する値を計算して入れていく
            _bounds = ComputeBoundingBox(calibrationState.ModStage, calibrationState.ModNoTrackAreas, allCameras, calibrationState.Calibration.Markers, _gridStepMeters);

            // 最適なスケールを計算する
            var newScale = CalcOptimalScale(_bounds, _objScale, _canvasSize);
            var isChanged = false;

            var convertedNoTrackAreaList = new List<NoTrackArea>(calibrationState.ModNoTrackAreas.Count);
            foreach (var area in calibrationState.ModNoTrackAreas)
            {
                // CheckNoTrackArea tests whether each area, at the first-pass zoom, is too small
                // to hold its label; enlarged copies are used only to recompute the bounds.
                var (reborn, changed) = CheckNoTrackArea(area, _objScale, newScale);
                convertedNoTrackAreaList.Add(reborn);

                if (changed)
                {
                    isChanged = true;
                }
            }

            // A second pass makes room for enlarged areas; the areas are still drawn from the
            // original state, and CreateNoTrackAreaItem redoes the enlargement itself.
            if (isChanged)
            {
                _bounds = ComputeBoundingBox(calibrationState.ModStage, convertedNoTrackAreaList, allCameras, calibrationState.Calibration.Markers, _gridStepMeters);
                newScale = CalcOptimalScale(_bounds, _objScale, _canvasSize);
            }

            // アイテム生成(Canvas上の座標変換)
            var point = new Point(_bounds.MinX, _bounds.MinY);

            // The box's top-left corner in meters becomes canvas (0, 0), so every item is placed
            // as (world − corner) × 64.
            TransformItems(calibrationState, cameras, overheadCameras, _objScale, point, newScale);

            // Filterを変更した時の無限ループ防止
            if (newScale != currentScale)
            {
                // Assigning Scale here changes the zoom that the labels and later icon-size
                // calculations read.
                Scale = newScale;
            }

            // Labels are built last because they read the Scale and origin lines set above.
            XLabelCreate();
            YLabelCreate();
        }

        private (NoTrackArea, bool) CheckNoTrackArea(NoTrackArea noTrackArea, int objScale, double bestScale)
        {
            var valueRange = CalibrationParameterResolver.Resolve(DisplayUnit);
            var originWidthCm = noTrackArea.Width;
            var originHeightCm = noTrackArea.Height;
            // These values are clamped meters; multiplying by objScale turns
            // them into unzoomed canvas units.
            var clampedWidthMeter = System.Math.Clamp(noTrackArea.Width.CmToM(), valueRange.WidthMin, valueRange.WidthMax);
            var clampedHeightMeter = System.Math.Clamp(noTrackArea.Height.CmToM(), valueRange.HeightMin, valueRange.HeightMax);
            var clampedWidthPx = clampedWidthMeter * objScale;
            var clampedHeightPx = clampedHeightMeter * objScale;
            // 18 / zoom × 1.2 canvas units is 21.6 px on screen at any zoom. At zoom 0.5 that is
            // 43.2 units, about 0.675 m.
            var minNameWidthPx = _objectNameSizeBase / bestScale * 1.2; // 最低限の余裕を加味して最低限の不可侵矩形を算出する

            // 名前が無理やり表示されないなら矩形サイズ拡張して名前表示する
            var widthMinimalPx = System.Math.Max(clampedWidthPx, minNameWidthPx);
            var heightMinimalPx = System.Math.Max(clampedHeightPx, minNameWidthPx);

            // スケール計算によって丸められて矩形情報が小さくなるのを防ぐために拡張した場合のみ座標修正する
            var widthCm = (int)System.Math.Round((widthMinimalPx / objScale).MToCm());
            // The pixel sizes are converted back to whole centimeters. Example: a 50 cm area at
            // zoom 0.5 is 32 units, under 43.2, so it grows to 68 cm.
            var heightCm = (int)System.Math.Round((heightMinimalPx / objScale).MToCm());
            // This is also true when clamping or rounding alone changed the size, not only when
            // the label forced the area larger.
            var isChanged = !widthCm.Equals(originWidthCm) || !heightCm.Equals(originHeightCm);

            // Half the growth is taken off the offsets so the enlarged area stays centred: 68 − 50
            // = 18 cm wider, so it moves 9 cm left.
            var correctionX = (widthCm - originWidthCm) / 2;
            var correctionY = (heightCm - originHeightCm) / 2;

            return (new NoTrackArea()
            {
                Id = noTrackArea.Id,
                Shape = noTrackArea.Shape,
                HorizontalOffset = noTrackArea.HorizontalOffset - correctionX,
                VerticalOffset = noTrackArea.VerticalOffset - correctionY,
                Width = widthCm,
                Height = heightCm
            }, isChanged);
        }

        private void ChangeCanvasSize(ActualSize actualSize)
        {
            // The label strip width is taken off both sides so the fitted zoom leaves room for the
            // axis labels.
            CanvasSize = new Size(actualSize.Width - _labelAreaSize, actualSize.Height - _labelAreaSize);

            // A resize changes no store state, so the subscription would not fire; the current
            // state is read and redrawn here directly.
            var state = _store.GetState();
            UpdateCanvas(state.CalibrationSettingState, state.DeviceState.Cameras, state.DeviceState.OverheadCameras, _cnvScale, state.ApplicationState.MenuTabSelected, state.ApplicationState.IsCameraMeasurementDialogOpened, state.McoState.DisplayUnitSettings.DisplayUnit);
        }

        private MarkerObject CreateMarkerItem(int objScale, Point point, Marker marker, double bestScale)
        {
            var x = marker.Position.X;
            var y = marker.Position.Y;
            var markerObject = new MarkerObject();

            if (x != null && y != null)
            {
                // The position is the marker's centre, so half the zoom-corrected icon size is
                // subtracted to get its top-left corner.
                markerObject.Left = ((x.Value.CmToM() - point.X) * objScale) - (_markerSize.Width / bestScale / 2);
                markerObject.Top = ((y.Value.CmToM() - point.Y) * objScale) - (_markerSize.Height / bestScale / 2);
                markerObject.Width = _markerSize.Width / bestScale;
                markerObject.Height = _markerSize.Height / bestScale;
                // Marker Ids start at 1, so Id − 1 indexes the visibility list; if a coordinate is
                // missing, the default object is returned untouched.
                markerObject.MarkerVisibleList[marker.Id - 1] = true;
            }

            return markerObject;
        }

        private StageObject CreateStageItem(int objScale, Point point, Stage stage)
        {
            var valueRange = CalibrationParameterResolver.Resolve(DisplayUnit);
            var clampedHorizontalOffset = System.Math.Clamp(stage.HorizontalOffset.CmToM(), valueRange.HorizontalOffsetMin, valueRange.HorizontalOffsetMax);
            var clampedVerticalOffset = System.Math.Clamp(stage.VerticalOffset.CmToM(), valueRange.VerticalOffsetMin, valueRange.VerticalOffsetMax);
            var clampedWidthMeter = System.Math.Clamp(stage.Width.CmToM(), valueRange.WidthMin, valueRange.WidthMax);
            var clampedHeightMeter = System.Math.Clamp(stage.Height.CmToM(), valueRange.HeightMin, valueRange.HeightMax);

            return new StageObject()
            {
                Left = (clampedHorizontalOffset - point.X) * objScale,
                Top = (clampedVerticalOffset - point.Y) * objScale,
                Width = clampedWidthMeter * objScale,
                Height = clampedHeightMeter * objScale
            };
        }

        private NoTrackAreaObject CreateNoTrackAreaItem(int objScale, Point point, NoTrackArea noTrackArea, double bestScale)
        {
            // A shape-less area still adds a zero-size item, so every entry in ModNoTrackAreas
            // yields exactly one item.
            if (noTrackArea.Shape == Shape.None)
            {
                return new NoTrackAreaObject()
                {
                    Left = 0.0,
                    Top = 0.0,
                    Width = 0.0,
                    Height = 0.0,
                    DisplayWidth = 0.0,
                    DisplayHeight = 0.0,
                    FontSize = _objectNameSizeBase / bestScale
                };
            }

            var valueRange = CalibrationParameterResolver.Resolve(DisplayUnit);
            var clampedWidthPx = System.Math.Clamp(noTrackArea.Width.CmToM(), valueRange.WidthMin, valueRange.WidthMax) * objScale;
            var clampedHeightPx = System.Math.Clamp(noTrackArea.Height.CmToM(), valueRange.HeightMin, valueRange.HeightMax) * objScale;
            var minNameWidth = _objectNameSizeBase / bestScale;
            var minNameWidthPx = minNameWidth * 1.2; // 最低限の余裕を加味して最低限の不可侵矩形を算出

            // 名前が無理やり表示されないなら矩形サイズ拡張して名前表示する
            var widthPx = System.Math.Max(clampedWidthPx, minNameWidthPx);
            var heightPx = System.Math.Max(clampedHeightPx, minNameWidthPx);
            // Any growth is split evenly and subtracted from Left and Top below, keeping the
            // enlarged rectangle centred on the real area.
            var expandedWidthHalfSize = (widthPx - clampedWidthPx) / 2;
            var expandHeightHalfSize = (heightPx - clampedHeightPx) / 2;

            // Width and Height are the possibly enlarged rectangle, DisplayWidth and DisplayHeight
            // are the real clamped size, and FontSize of 18 / zoom shows as 18 px on screen.
            return new NoTrackAreaObject()
            {
                Left = ((System.Math.Clamp(noTrackArea.HorizontalOffset.CmToM(), valueRange.HorizontalOffsetMin, valueRange.HorizontalOffsetMax) - point.X) * objScale) - expandedWidthHalfSize,
                Top = ((System.Math.Clamp(noTrackArea.VerticalOffset.CmToM(), valueRange.VerticalOffsetMin, valueRange.VerticalOffsetMax) - point.Y) * objScale) - expandHeightHalfSize,
                Width = widthPx,
                Height = heightPx,
                ObjectName = noTrackArea.Id.ToString(),
                DisplayHeight = clampedHeightPx,
                DisplayWidth = clampedWidthPx,
                FontSize = minNameWidth
            };
        }

        private T CreateCameraItem<T>(int objScale, Point point, Camera camera, double bestScale)
        where T : Drawable, new()
        {
            var cameraObj = new T();

            if (camera.Position?.X != null && camera.Position?.Y != null)
            {
                cameraObj.Left = ((camera.Position.X.Value.CmToM() - point.X) * objScale) - (_cameraSize.Width / bestScale / 2);
                cameraObj.Top = ((camera.Position.Y.Value.CmToM() - point.Y) * objScale) - (_cameraSize.Height / bestScale / 2);
                cameraObj.Width = _cameraSize.Width / bestScale;
                cameraObj.Height = _cameraSize.Height / bestScale;
                // A missing orientation or yaw gives an angle of 0; otherwise the yaw is divided
                // by 100.
                cameraObj.Angle = camera.Orientation == null ? 0.0 : (camera.Orientation.Yaw ?? 0) / 100.0;

                // Camera Ids start at 1, and each concrete item type has its own visibility list,
                // so the generic Drawable is matched to the right type first.
                if (cameraObj is CameraObject cameraObject)
                {
                    cameraObject.CameraVisibleList[camera.Id - 1] = true;
                }
                else if (cameraObj is OverheadCameraObject overheadCameraObject)
                {
                    overheadCameraObject.CameraVisibleList[camera.Id - 1] = true;
                }
            }

            return cameraObj;
        }

        private void TransformItems(CalibrationSettingState calibrationState, List<Camera> cameras, List<Camera> overheadCameras, int objScale, Point point, double bestScale)
        {
            // Items is cleared and refilled in a fixed order: stage, no-tracking areas, markers by
            // descending Id, cameras, then overhead cameras.
            Items.Clear();
            Items.Add(CreateStageItem(objScale, point, calibrationState.ModStage));

            foreach (var noTrackArea in calibrationState.ModNoTrackAreas)
            {
                Items.Add(CreateNoTrackAreaItem(objScale, point, noTrackArea, bestScale));
            }

            foreach (var marker in calibrationState.Calibration.Markers.OrderByDescending(m => m.Id))
            {
                // A marker other than marker 1 that sits exactly at (0, 0) is left out; marker 1
                // is always added.
                if (marker.Id != 1 && marker.Position.X == 0 && marker.Position.Y == 0)
                {
                    continue;
                }

                Items.Add(CreateMarkerItem(objScale, point, marker, bestScale));
            }

            foreach (var camera in cameras)
            {
                Items.Add(CreateCameraItem<CameraObject>(objScale, point, camera, bestScale));
            }

            foreach (var camera in overheadCameras)
            {
                Items.Add(CreateCameraItem<OverheadCameraObject>(objScale, point, camera, bestScale));
            }
        }

        /// <summary>
        /// イニシャロ設定(x軸の目盛り表示設定)
        /// </summary>
        private void XLabelCreate()
        {
            // Screen pixels per grid step at the current zoom. The loop below raises markInterval
            // until a labelled tick spans at least 24 + 15 = 39 px. Example: zoom 0.5 in meters
            // gives 32 px, so markInterval becomes 2 and ticks are 64 px apart.
            var scaleSize = (Scale * GridSpacing);
            var markInterval = 1;
            for (var mi = _labelSpece + (_labelSize / 2); mi > scaleSize * markInterval; markInterval++)
            {
                continue; // 目盛り間隔の設定
            }

            scaleSize *= markInterval;

            // Only as many labels as fit whole along the width are made, and the list is replaced
            // with a new collection rather than cleared.
            var numLabels = System.Math.Floor((CanvasSize.Width - _labelAreaSize) / scaleSize);
            XLabelItems = new ObservableCollection<Drawable>();
            for (int li = 0; li < numLabels; li++)
            {
                // Label i sits at tick i + 1 and is shifted back by half its size so its centre
                // lines up with the tick.
                var scalePosition = (scaleSize * (li + _labelStartPos)) - (_labelSize / 2);
                var labelValue = ((li * markInterval) + markInterval - _xOriginLine) * _gridStepDisplayValue;
                XLabelItems.Add(new LabelObject { Left = scalePosition, Top = 0, Width = _labelSize, Height = _labelSize, ObjectName = labelValue.ToString() });
            }
        }

        /// <summary>
        /// イニシャロ設定(y軸の目盛り表示設定)
        /// </summary>
        private void YLabelCreate()
        {
            // Same rules as XLabelCreate, applied to the canvas height and the Y origin line.
            var scaleSize = (Scale * GridSpacing);
            var markInterval = 1;
            for (var mi = _labelSpece + (_labelSize / 2); mi > scaleSize * markInterval; markInterval++)
            {
                continue; // 目盛り間隔の設定
            }

            scaleSize *= markInterval;

            var numLabels = System.Math.Floor((CanvasSize.Height - _labelAreaSize) / scaleSize);
            YLabelItems = new ObservableCollection<Drawable>();
            for (int li = 0; li < numLabels; li++)
            {
                var scalePosition = (scaleSize * (li + _labelStartPos)) - (_labelSize / 2);
                // With the Y origin line, the label at world zero reads 0, and labels above it
                // read negative.
                var labelValue = ((li * markInterval) + markInterval - _yOriginLine) * _gridStepDisplayValue;
                YLabelItems.Add(new LabelObject { Left = 0, Top = scalePosition, Width = _labelSize, Height = _labelSize, ObjectName = labelValue.ToString() });
            }
        }
    }
}
