/*
 * Turns store state into drawable items for a top-down stage map and keeps them in a bindable
 * collection along with a canvas scale. Each relevant state change goes through UpdateCanvas.
 * UpdateCanvas applies the display unit, then either clears the map or builds the items. To build
 * them it computes a padded bounding box in metres, derives a fit-to-canvas scale from it, and
 * rebuilds every item relative to the box's top-left corner. Positions are metres multiplied by a
 * fixed 64 units per metre, and the view applies Scale on top of that. Camera items are updated in
 * place, while every other item is rebuilt and inserted ahead of them on each pass.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Shape = RoleSettingApp.Models.States.Shape;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Common;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels.Extensions;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// Holds the map state between store updates. _bounds is written by UpdateCanvas and read again
/// when the canvas is resized, and Scale feeds back into the camera bounds on the next pass.
/// </summary>
public class AnalysisDrawingAreaViewModel : BindableBase
{
    private const double FeetToMeter = 0.3048;

    /// <summary>
    /// With feet selected, one grid step covers four feet, which is 1.2192 m.
    /// </summary>
    private const int FeetPerGridStep = 4;

    /// <summary>
    /// Canvas units per metre, before the view's Scale is applied.
    /// </summary>
    private readonly int _objScale = 64;

    // camera size display on analysis
    private readonly Size _cameraSize = new(36, 54);

    private readonly IStore<State> _store;

    // detection object size 50cm
    private readonly double _detectionObjectSize = 0.5;

    // border size 5px
    private readonly double _borderPixel = 5;

    /// <summary>
    /// Defaults used until the first store update and the first size report from the view.
    /// </summary>
    private DisplayUnit _displayUnit;
    private float _gridSpacing = 64f;
    private ObservableCollection<Drawable> _items;
    private Size _canvasSize = new(536, 862);
    private BoundingBox _bounds = new();
    private double _cnvScale = 0.5;

    private DelegateCommand<ActualSize>? _onCanvasSizeChanged;

    private double _gridStepMeters = 1.0;

    public AnalysisDrawingAreaViewModel(IStore<State> store)
    {
        _store = store;
        _items = new ObservableCollection<Drawable>();
        ApplyDisplayUnit(DisplayUnit.Meter);

        // The anonymous key compares its members by value, so list members count as changed only
        // when a different list instance arrives. ActiveRoleSet, RoleSets and Roles are not in the
        // key, so a change to only those fields does not redraw; they are read from whichever
        // state passes the filter. _cnvScale is read inside the lambda, so each call gets the
        // scale from the previous pass.
        _store.DistinctUntilChanged(state => new
        {
            state.McoState.Status,
            state.ApplicationState.MenuTabSelected,
            state.McoState.DisplayUnitSettings.DisplayUnit,
            state.CalibrationSettingState.Stage.Width,
            state.CalibrationSettingState.Stage.Height,
            state.CalibrationSettingState.Stage.HorizontalOffset,
            state.CalibrationSettingState.Stage.VerticalOffset,
            state.CalibrationSettingState.NoTrackAreas,
            state.DeviceState.Cameras,
            state.AnalysisState.FieldOfViews,
            state.AnalysisState.DetectionObjects,
            state.AnalysisState.TargetObjects
        })
        .Subscribe(state => UpdateCanvas(
            state.McoState.Status,
            state.ApplicationState.MenuTabSelected,
            state.McoState.ActiveRoleSet.Id,
            state.McoState.RoleSets,
            state.McoState.Roles,
            state.CalibrationSettingState.Stage,
            state.CalibrationSettingState.NoTrackAreas,
            state.DeviceState.Cameras,
            state.AnalysisState.FieldOfViews,
            state.AnalysisState.DetectionObjects,
            state.AnalysisState.TargetObjects,
            _cnvScale,
            state.McoState.DisplayUnitSettings.DisplayUnit
        ));
    }

    public DisplayUnit DisplayUnit
    {
        get => _displayUnit;
        private set => SetProperty(ref _displayUnit, value);
    }

    public float GridSpacing
    {
        get => _gridSpacing;
        private set => SetProperty(ref _gridSpacing, value);
    }

    /// <summary>
    /// Multiplier the view applies to every item, which are laid out at 64 units per metre.
    /// </summary>
    public double Scale
    {
        get => _cnvScale;
        set => SetProperty(ref _cnvScale, value);
    }

    /// <summary>
    /// Pixel size of the drawing area as last reported by the view; CalcOptimalScale fits the
    /// bounding box into it.
    /// </summary>
    public Size CanvasSize
    {
        get => _canvasSize;
        set => SetProperty(ref _canvasSize, value);
    }

    /// <summary>
    /// After each redraw this holds, in order, stage, no-track areas, fields of view, detections
    /// and lines, followed by cameras.
    /// </summary>
    public ObservableCollection<Drawable> Items
    {
        get => _items;
        set => SetProperty(ref _items, value);
    }

    /// <summary>
    /// Lazily created the first time the view binds to it.
    /// </summary>
    public DelegateCommand<ActualSize> OnCanvasSizeChanged => _onCanvasSizeChanged ??= new DelegateCommand<ActualSize>(ChangeCanvasSize);

    /// <summary>
    /// Subtracts half the object size so the item is centred on the point, then subtracts the map
    /// origin. For example, a point 3 m right of the origin with a 0.5 m object gives (3 − 0.25) ×
    /// 64 = 176.
    /// </summary>
    private static double CalcPosFromCm(int posInCm, double size, double point, double scale)
    {
        return (posInCm.CmToM() - size / 2 - point) * scale;
    }

    /// <summary>
    /// Leaves the drawable untouched when either coordinate is missing, so callers can get back an
    /// item with default placement. Callers pass size 0 to anchor the item's top-left exactly on
    /// the position.
    /// </summary>
    private static Drawable SetBasicDrawableInformation(Drawable drawableObject, Position position, double size, double objScale, Point point)
    {
        if (position.X != null)
        {
            if (position.Y != null)
            {
                drawableObject.Left = CalcPosFromCm((int)position.X, size, point.X, objScale);
                drawableObject.Top = CalcPosFromCm((int)position.Y, size, point.Y, objScale);
                drawableObject.Width = size * objScale;
                drawableObject.Height = size * objScale;
            }
        }

        return drawableObject;
    }

    private static double CalcOptimalScale(BoundingBox bbox, double objscale, Size cnvSize)
    {
        // A zero-size box is treated as 1 m so the division below never divides by zero.
        var bWidth = bbox.MaxX - bbox.MinX == 0 ? 1 : bbox.MaxX - bbox.MinX;

        var bHeight = bbox.MaxY - bbox.MinY == 0 ? 1 : bbox.MaxY - bbox.MinY;

        // Each ratio is the scale at which the box exactly fills one canvas dimension, and the
        // smaller ratio fits both. Example: an 8 × 10 m box on 536 × 862 gives 536/512 = 1.046875
        // and 862/640 = 1.346875, so the result is 1.047.
        var s1 = cnvSize.Width / (bWidth * objscale);
        var s2 = cnvSize.Height / (bHeight * objscale);

        return Math.Round(Math.Min(s1, s2), 3);
    }

    /// <summary>
    /// Snaps a value down to a multiple of step, so the map origin falls on a grid line. In feet,
    /// −2.5 m with a 1.2192 m step becomes −3 steps, which is −3.6576 m.
    /// </summary>
    private static double FloorToStep(double value, double step)
    {
        // The tiny epsilon keeps a value that is already a multiple, but sits a hair below it
        // after floating-point arithmetic, from dropping a whole step.
        var eps = step * 1e-6;
        return Math.Floor((value + eps) / step) * step;
    }

    /// <summary>
    /// Sets the grid step in metres and its on-canvas spacing. Metres give 64 units per step, and
    /// feet give 64 × 1.2192 ≈ 78.03.
    /// </summary>
    private void ApplyDisplayUnit(DisplayUnit unit)
    {
        DisplayUnit = unit;
        _gridStepMeters = unit == DisplayUnit.Meter
            ? 1.0
            : FeetPerGridStep * FeetToMeter;
        GridSpacing = (float)(_objScale * _gridStepMeters);
    }

    /// <summary>
    /// Unions the stage, every non-circular no-track area and every camera that has both
    /// coordinates, then adds a 2 m margin on each side. Only the minimum edges are snapped to the
    /// grid step, because they become the drawing origin; the maximum edges stay unsnapped.
    /// </summary>
    private BoundingBox ComputeBoundingBox(
        Stage stage,
        List<NoTrackArea> noTrackAreas,
        List<Camera> cameras,
        double stepMeters)
    {
        var safetySpace = 2;

        var boundingBoxes = new List<BoundingBox> { GetStageBounds(stage) };

        boundingBoxes.AddRange(
            noTrackAreas
                .Where(a => a.Shape != Shape.Circle)
                .Select(GetNoTrackAreaBounds));

        boundingBoxes.AddRange(
            cameras
                .Where(c => c.Position?.X != null && c.Position?.Y != null)
                .Select(c => GetPositionBounds(c.Position!, _cameraSize.Width, _cameraSize.Height)));

        var minX = boundingBoxes.Min(r => r.MinX) - safetySpace;
        var minY = boundingBoxes.Min(r => r.MinY) - safetySpace;
        var maxX = boundingBoxes.Max(r => r.MaxX) + safetySpace;
        var maxY = boundingBoxes.Max(r => r.MaxY) + safetySpace;

        minX = FloorToStep(minX, stepMeters);
        minY = FloorToStep(minY, stepMeters);

        return new BoundingBox { MinX = minX, MinY = minY, MaxX = maxX, MaxY = maxY };
    }

    private BoundingBox GetStageBounds(Stage stage)
    {
        // The clamp ranges come from a profile chosen by the current display unit. CreateStageItem
        // applies the same clamps, so the drawn stage always lies inside these bounds.
        var profile = CalibrationParameterResolver.Resolve(DisplayUnit);

        var posX = Math.Clamp(stage.HorizontalOffset.CmToM(), profile.HorizontalOffsetMin, profile.HorizontalOffsetMax);
        var posY = Math.Clamp(stage.VerticalOffset.CmToM(), profile.VerticalOffsetMin, profile.VerticalOffsetMax);
        var width = Math.Clamp(stage.Width.CmToM(), profile.WidthMin, profile.WidthMax);
        var height = Math.Clamp(stage.Height.CmToM(), profile.HeightMin, profile.HeightMax);

        return new BoundingBox
        {
            MinX = posX,
            MinY = posY,
            MaxX = posX + width,
            MaxY = posY + height
        };
    }

    private BoundingBox GetNoTrackAreaBounds(NoTrackArea area)
    {
        var profile = CalibrationParameterResolver.Resolve(DisplayUnit);

        var posX = Math.Clamp(area.HorizontalOffset.CmToM(), profile.HorizontalOffsetMin, profile.HorizontalOffsetMax);
        var posY = Math.Clamp(area.VerticalOffset.CmToM(), profile.VerticalOffsetMin, profile.VerticalOffsetMax);
        var maxX = posX + Math.Clamp(area.Width.CmToM(), profile.WidthMin, profile.WidthMax);
        var maxY = posY + Math.Clamp(area.Height.CmToM(), profile.HeightMin, profile.HeightMax);

        return new BoundingBox { MinX = posX, MinY = posY, MaxX = maxX, MaxY = maxY };
    }

    /// <summary>
    /// Gives a square around a camera that is large enough to hold its on-screen icon, converted
    /// from pixels to metres.
    /// </summary>
    private BoundingBox GetPositionBounds(Position pos, double width, double height)
    {
        var posX = pos.X!.Value.CmToM();
        var posY = pos.Y!.Value.CmToM();

        // The icon is anchored half its width from the left and a third of its height from the
        // top, so its farthest corner is sqrt((w/2)² + (2h/3)²) pixels from the position. For 36 ×
        // 54 that is sqrt(1620) ≈ 40.25 px. Dividing by the previous Scale and by 64 converts this
        // to metres, about 1.26 m at scale 0.5.
        var size = Math.Sqrt(width / 2 * (width / 2) + height * 2 / 3 * (height * 2 / 3)) / Scale / _objScale;

        return new BoundingBox
        {
            MinX = posX - size,
            MinY = posY - size,
            MaxX = posX + size,
            MaxY = posY + size
        };
    }

    /// <summary>
    /// Runs on every distinct store update. The items are rebuilt with the newly computed scale
    /// before Scale itself changes.
    /// </summary>
    private void UpdateCanvas(
        MachineStatus status,
        MenuTab menuTabSelected,
        int activeRoleSetId,
        List<RoleSet> roleSets,
        List<Role> roles,
        Stage stage,
        List<NoTrackArea>? noTrackAreas,
        List<Camera> cameras,
        List<FieldOfView> fieldOfViews,
        List<DetectionObject> detectionObjects,
        List<TargetObject> targetObjects,
        double currentScale,
        DisplayUnit displayUnit)
    {
        // Applied before the early exit, so the grid and the clamp profile follow the unit even
        // while the map is cleared.
        ApplyDisplayUnit(displayUnit);

        // The map shows nothing while the machine is Runnable or Booting, or when the monitoring
        // tab is not selected.
        if (status == MachineStatus.Runnable ||
            status == MachineStatus.Booting ||
            menuTabSelected != MenuTab.MonitoringSetting)
        {
            Items.Clear();
            return;
        }

        // The box's top-left corner becomes the origin subtracted from every item position.
        _bounds = ComputeBoundingBox(stage, noTrackAreas!, cameras, _gridStepMeters);
        var bestScale = CalcOptimalScale(_bounds, _objScale, _canvasSize);
        var point = new Point(_bounds.MinX, _bounds.MinY);

        TransformItems(status, activeRoleSetId, roleSets, roles, stage!, noTrackAreas, cameras,
            fieldOfViews, detectionObjects, targetObjects, _objScale, point, bestScale);

        // SetProperty already ignores equal values; this guard also skips the call altogether when
        // the scale is unchanged.
        if (bestScale != currentScale)
        {
            Scale = bestScale;
        }
    }

    /// <summary>
    /// Called by the view when the canvas resizes. It refits the scale to the last computed bounds
    /// without rebuilding any item, since item coordinates do not depend on canvas size.
    /// </summary>
    private void ChangeCanvasSize(ActualSize actualSize)
    {
        CanvasSize = new Size(actualSize.Width, actualSize.Height);
        Scale = CalcOptimalScale(_bounds, _objScale, CanvasSize);
    }

    private StageObject CreateStageItem(int objScale, Point point, Stage stage)
    {
        var profile = CalibrationParameterResolver.Resolve(DisplayUnit);

        var posX = Math.Clamp(stage.HorizontalOffset.CmToM(), profile.HorizontalOffsetMin, profile.HorizontalOffsetMax);
        var posY = Math.Clamp(stage.VerticalOffset.CmToM(), profile.VerticalOffsetMin, profile.VerticalOffsetMax);
        var width = Math.Clamp(stage.Width.CmToM(), profile.WidthMin, profile.WidthMax);
        var height = Math.Clamp(stage.Height.CmToM(), profile.HeightMin, profile.HeightMax);

        return new StageObject
        {
            Left = (posX - point.X) * objScale,
            Top = (posY - point.Y) * objScale,
            Width = width * objScale,
            Height = height * objScale
        };
    }

    /// <summary>
    /// Returns an empty list for circular areas; they are neither drawn nor part of the bounding
    /// box.
    /// </summary>
    private List<NoTrackAreaObject> CreateNoTrackAreaItem(
        int objScale,
        Point point,
        NoTrackArea noTrackArea)
    {
        var noTrackAreaObjects = new List<NoTrackAreaObject>();

        if (noTrackArea.Shape != Shape.Circle)
        {
            var profile = CalibrationParameterResolver.Resolve(DisplayUnit);

            var noTrackAreaObject = new NoTrackAreaObject
            {
                Left = (Math.Clamp(noTrackArea.HorizontalOffset.CmToM(), profile.HorizontalOffsetMin, profile.HorizontalOffsetMax) - point.X) * objScale,
                Top = (Math.Clamp(noTrackArea.VerticalOffset.CmToM(), profile.VerticalOffsetMin, profile.VerticalOffsetMax) - point.Y) * objScale,
                Width = Math.Clamp(noTrackArea.Width.CmToM(), profile.WidthMin, profile.WidthMax) * objScale,
                Height = Math.Clamp(noTrackArea.Height.CmToM(), profile.HeightMin, profile.HeightMax) * objScale,
                ObjectName = noTrackArea.Id.ToString()
            };
            noTrackAreaObjects.Add(noTrackAreaObject);
        }

        return noTrackAreaObjects;
    }

    /// <summary>
    /// Returns a default CameraObject when a coordinate is missing. ID is set only when
    /// VirtualCameraId has a value, and UpdateCameraItems later matches cameras by this ID.
    /// </summary>
    private CameraObject CreateCameraItem(
        int objScale,
        Point point,
        Camera camera,
        double angle,
        RolePost rolePost,
        string? leader,
        RolePost leaderRolePost,
        FollowTarget followTarget,
        double bestScale)
    {
        var cameraObject = new CameraObject();

        if (camera.Position is { X: not null, Y: not null })
        {
            // Dividing the icon size by the canvas scale keeps it at 36 × 54 screen pixels at any
            // zoom. The offsets put the camera position at the icon's horizontal centre and one
            // third down from its top.
            cameraObject.Left = (camera.Position.X.Value.CmToM() - point.X) * objScale -
                                _cameraSize.Width / bestScale / 2;
            cameraObject.Top = (camera.Position.Y.Value.CmToM() - point.Y) * objScale -
                               _cameraSize.Height / bestScale / 3;
            cameraObject.Width = _cameraSize.Width / bestScale;
            cameraObject.Height = _cameraSize.Height / bestScale;
            if (camera.VirtualCameraId != null)
            {
                cameraObject.ID = (int)camera.VirtualCameraId;
            }

            cameraObject.Angle = angle;
            cameraObject.RolePost = rolePost;

            // Leader and follow-target fields are filled only for followers and keep their
            // defaults on every other role.
            if (rolePost == RolePost.Follower)
            {
                cameraObject.FollowTarget = followTarget;
                cameraObject.Leader = leader;
                cameraObject.LeaderRolePost = leaderRolePost;
            }
        }

        return cameraObject;
    }

    /// <summary>
    /// Builds a pie-wedge path of the given reach and opening angle that starts pointing straight
    /// up. It then rotates the wedge so it is centred on the camera's yaw.
    /// </summary>
    private List<FieldOfViewObject> CreateFieldOfViewObjects(
        int objScale,
        Point point,
        Position position,
        double angle,
        int length,
        double horizontalAngle,
        RolePost rolePost)
    {
        var fieldOfViewObjects = new List<FieldOfViewObject>();

        // Reach in canvas units; for example, 500 cm gives 5 m × 64 = 320.
        var lengthWithScale = length.CmToM() * objScale;

        if (position.X != null)
        {
            if (position.Y != null)
            {
                var fieldOfViewObject = (FieldOfViewObject)SetBasicDrawableInformation(
                    new FieldOfViewObject(), position, 0, objScale, point);
                // The arc ends at the opening angle, measured clockwise from straight up, which is
                // why sin gives x and −cos gives y. A 90° opening with reach 320 ends at (320, 0).
                var horizontalAngleInRadian = horizontalAngle * Math.PI / 180;
                var xArc = (int)(lengthWithScale * Math.Sin(horizontalAngleInRadian));
                var yArc = (int)(-lengthWithScale * Math.Cos(horizontalAngleInRadian));
                fieldOfViewObject.ArcStart = $"0,{-lengthWithScale}";
                fieldOfViewObject.ArcEnd = $"{xArc},{yArc}";
                fieldOfViewObject.Size = $"{lengthWithScale},{lengthWithScale}";
                // SVG-style path arcs need the large-arc flag once the sweep passes 180°, or the
                // short way round would be drawn.
                fieldOfViewObject.IsLargeArc = horizontalAngle > 180;

                var isLargeArc = fieldOfViewObject.IsLargeArc ? 1 : 0;

                // Path mini-language: move to the camera point, line to the top of the circle,
                // clockwise arc (sweep flag 1) to the arc end, then close back to the point.
                var data = $"M 0,0 L {fieldOfViewObject.ArcStart} " +
                           $"A {fieldOfViewObject.Size} " +
                           $"0 " +
                           $"{isLargeArc} " +
                           $"1 {fieldOfViewObject.ArcEnd} " +
                           $"Z";

                // Geometry.Parse gives the wedge's tight bounds. For the 90° example these are X
                // 0, Y −320, width 320, height 320.
                var visiblePath = new Path { Data = Geometry.Parse(data) };
                var visibleGeometry = visiblePath.Data.Bounds;

                // Locates the camera point as a fraction of the bounds. In the example this gives
                // 0 horizontally and 1 vertically, which become −0.5 and 0.5 relative to the
                // centre.
                var offsetWidth = (-visibleGeometry.X) / visibleGeometry.Width;
                var offsetHeight = (-visibleGeometry.Y) / visibleGeometry.Height;

                // Reach as a fraction of the bounds size, which is 1 and 1 in the example.
                fieldOfViewObject.RadiusX = lengthWithScale / visibleGeometry.Width;
                fieldOfViewObject.RadiusY = lengthWithScale / visibleGeometry.Height;
                fieldOfViewObject.OffsetX = offsetWidth - 0.5;
                fieldOfViewObject.OffsetY = offsetHeight - 0.5;
                fieldOfViewObject.RolePost = rolePost;
                fieldOfViewObject.Width = visibleGeometry.Width;
                fieldOfViewObject.Height = visibleGeometry.Height;
                // Rotating by yaw minus half the opening centres the wedge on the yaw. A 90° wedge
                // at yaw 30° is turned by −15°.
                fieldOfViewObject.Angle = angle - horizontalAngle / 2;

                fieldOfViewObjects.Add(fieldOfViewObject);
            }
        }

        return fieldOfViewObjects;
    }

    /// <summary>
    /// Returns an empty list when the position or either coordinate is missing.
    /// </summary>
    private List<Drawable> CreateDetectionObjectObject(
        int objScale,
        Point point,
        DetectionObject detectionObject,
        bool isTargetOfFollowedFree,
        bool isTargetOfFollowerNotAll)
    {
        var detectionObjectObjects = new List<Drawable>();

        if (detectionObject.Position != null)
        {
            if (detectionObject.Position.X != null)
            {
                if (detectionObject.Position.Y != null)
                {
                    var detectionObjectPosition = new Position
                    {
                        X = detectionObject.Position.X,
                        Y = detectionObject.Position.Y
                    };
                    var detectionObjectObject = (DetectionObjectObject)SetBasicDrawableInformation(
                        new DetectionObjectObject(), detectionObjectPosition, _detectionObjectSize, objScale, point);
                    detectionObjectObject.ObjectName = detectionObject.Id.ToString();
                    // At 0.5 m × 64 = 32 units with a 5 px border, the circles measure 22, 27 and
                    // 32.
                    detectionObjectObject.MainCircleSize = detectionObjectObject.Width - _borderPixel * 2;
                    detectionObjectObject.Border1CircleSize = detectionObjectObject.Width - _borderPixel;
                    detectionObjectObject.Border2CircleSize = detectionObjectObject.Width;
                    detectionObjectObject.BorderPixel = _borderPixel;
                    // FreeCameraFollowed takes precedence over FollowerNotAll. IsFollowerTarget is
                    // set only when both flags hold.
                    detectionObjectObject.RolePost = isTargetOfFollowedFree
                        ? RolePost.FreeCameraFollowed
                        : isTargetOfFollowerNotAll
                            ? RolePost.FollowerNotAll
                            : RolePost.None;
                    detectionObjectObject.IsFollowerTarget = isTargetOfFollowedFree && isTargetOfFollowerNotAll;
                    detectionObjectObjects.Add(detectionObjectObject);
                }
            }
        }

        return detectionObjectObjects;
    }

    /// <summary>
    /// Draws a line from a camera to a detection. It is produced only when both have both
    /// coordinates.
    /// </summary>
    private List<LineObject> CreateTargetLineObject(
        int objScale,
        Point point,
        Camera camera,
        DetectionObject detectionObject,
        RolePost rolePost)
    {
        var lineObjects = new List<LineObject>();

        if (camera.Position is { X: not null, Y: not null })
        {
            if (detectionObject.Position is { X: not null, Y: not null })
            {
                var detectionObjectX = CalcPosFromCm((int)detectionObject.Position.X, 0, point.X, objScale);
                var detectionObjectY = CalcPosFromCm((int)detectionObject.Position.Y, 0, point.Y, objScale);

                // Size 0 puts the line's top-left on the camera itself, so the start is (0, 0) and
                // the end is the detection's offset from the camera.
                var line = (LineObject)SetBasicDrawableInformation(
                    new LineObject(), camera.Position, 0, objScale, point);
                line.StartX = 0;
                line.StartY = 0;
                // The box is twice the end offset in each axis, so a box centred on the start
                // still reaches the end in any direction. An end at (−150, 40) gives a box of 300
                // × 100.
                line.EndX = detectionObjectX - line.Left;
                line.EndY = detectionObjectY - line.Top;
                // The minimum size of the line is set to 100
                line.Width = Math.Max(Math.Abs(line.EndX) * 2, 100);
                line.Height = Math.Max(Math.Abs(line.EndY) * 2, 100);

                line.RolePost = rolePost;

                lineObjects.Add(line);
            }
        }

        return lineObjects;
    }

    /// <summary>
    /// Skips a null stage, a null area list and null entries in that list.
    /// </summary>
    private List<Drawable> CreateStageAndNoTrackAreas(
        Stage? stage,
        List<NoTrackArea>? noTrackAreas,
        int objScale,
        Point point)
    {
        var items = new List<Drawable>();

        if (stage != null)
        {
            items.Add(CreateStageItem(objScale, point, stage));
        }

        if (noTrackAreas != null)
        {
            foreach (var noTrackArea in noTrackAreas)
            {
                if (noTrackArea != null)
                {
                    items.AddRange(CreateNoTrackAreaItem(objScale, point, noTrackArea));
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Cameras without a Position are skipped entirely. A field of view is added only for an
    /// assigned camera that has a matching field of view.
    /// </summary>
    private (List<CameraObject> Cameras, List<Drawable> FieldOfViews) CreateCameraAndFieldOfViewItems(
        List<AnalysisCameraInformation>? cameraInformationList,
        List<FieldOfView>? fieldOfViews,
        int objScale,
        Point point,
        double bestScale)
    {
        var cameras = new List<CameraObject>();
        var fieldOfViewObjects = new List<Drawable>();

        foreach (var cameraInformation in (cameraInformationList ?? [])
                     .Where(item => item != null)
                     .ToList())
        {
            var camera = cameraInformation.Camera;

            if (camera.Position != null)
            {
                // Only the first field of view whose CameraId matches is used.
                var fieldOfView = fieldOfViews?.Find(x => x.CameraId == camera.Id);
                // Angles are stored in hundredths of a degree, so a yaw of 9000 gives 90. A camera
                // with no field of view faces 0.
                var cameraAngle = (fieldOfView?.Orientation?.Yaw ?? 0) / 100;

                if (cameraInformation.IsAssigned && fieldOfView != null)
                {
                    var length = fieldOfView.Length ?? 0;
                    var horizontalAngle = (fieldOfView.Angle?.Horizontal ?? 0) / 100.0;
                    fieldOfViewObjects.AddRange(
                        CreateFieldOfViewObjects(objScale, point, camera.Position, cameraAngle, length,
                            horizontalAngle, cameraInformation.RolePost));
                }

                var cameraObject = CreateCameraItem(objScale, point, camera, cameraAngle,
                    cameraInformation.RolePost, cameraInformation.Leader,
                    cameraInformation.LeaderRolePost, cameraInformation.FollowTarget, bestScale);
                cameras.Add(cameraObject);
            }
        }

        return (cameras, fieldOfViewObjects);
    }

    /// <summary>
    /// Each detection is added before its target lines. A detection with no matching cameras is
    /// still drawn, with RolePost None.
    /// </summary>
    private List<Drawable> CreateDetectionAndTargetLines(
        List<DetectionObject>? detectionObjects,
        List<TargetObject>? targetObjects,
        List<AnalysisCameraInformation>? cameraInformationList,
        int objScale,
        Point point)
    {
        var items = new List<Drawable>();

        var analysisDetectionObjectInformationList =
            AnalysisUtils.CreateAnalysisDetectionObjectInformationList(detectionObjects, targetObjects);
        foreach (var detectionObjectInformation in analysisDetectionObjectInformationList)
        {
            // Selects the cameras whose Id appears in this detection's CameraIds; their flags set
            // the detection's style.
            var cameras = cameraInformationList?
                .FindAll(x => x != null && detectionObjectInformation.CameraIds.Contains(x.Camera.Id));
            var isTargetOfFollowedFree = cameras?.Any(x => x.IsFreeCameraFollowed) == true;
            var isTargetOfFollowerNotAll = cameras?.Any(x => x.IsFollowerCameraNotAll) == true;
            items.AddRange(CreateDetectionObjectObject(objScale, point,
                detectionObjectInformation.DetectionObject, isTargetOfFollowedFree, isTargetOfFollowerNotAll));

            // A null camera list is replaced by an empty one so the loop below adds no lines.
            cameras ??= new List<AnalysisCameraInformation>();
            foreach (var camera in cameras)
            {
                if (camera.IsTargetLineDisplayed)
                {
                    items.AddRange(CreateTargetLineObject(objScale, point, camera.Camera,
                        detectionObjectInformation.DetectionObject, camera.RolePost));
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Strips every non-camera item, updates camera items matched by ID in place so the same
    /// instances stay in Items, appends new cameras and drops the unmatched ones. Afterwards
    /// Items holds only cameras, and SortAndInsertItems puts the rest back in front of them.
    /// </summary>
    private void UpdateCameraItems(List<CameraObject>? newCameraList)
    {
        var excludedCameraItems = Items.Where(x => x is not CameraObject).ToList();

        foreach (var item in excludedCameraItems)
        {
            Items.Remove(item);
        }

        if (newCameraList == null)
        {
            Items.Clear();
            return;
        }

        var matched = new HashSet<CameraObject>();
        foreach (var newCameraItem in newCameraList)
        {
            var index = Items
                .Select((x, i) => new { Item = x, Index = i })
                .FirstOrDefault(x =>
                {
                    var camera = x.Item as CameraObject;

                    return camera != null && camera.ID == newCameraItem.ID && !matched.Contains(camera);
                })
                ?.Index ?? -1;

            if (index >= 0)
            {
                // Copies property by property so the existing instance keeps its place in Items.
                Items[index].Angle = newCameraItem.Angle;
                Items[index].Top = newCameraItem.Top;
                Items[index].Left = newCameraItem.Left;
                Items[index].Scale = newCameraItem.Scale;
                Items[index].Height = newCameraItem.Height;
                Items[index].Width = newCameraItem.Width;
                Items[index].ObjectName = newCameraItem.ObjectName;
                ((CameraObject)Items[index]).RolePost = newCameraItem.RolePost;
                ((CameraObject)Items[index]).CameraVisibleList = newCameraItem.CameraVisibleList;
                ((CameraObject)Items[index]).LeaderRolePost = newCameraItem.LeaderRolePost;
                ((CameraObject)Items[index]).Leader = newCameraItem.Leader;
                ((CameraObject)Items[index]).FollowTarget = newCameraItem.FollowTarget;
                matched.Add((CameraObject)Items[index]);
            }
            else
            {
                Items.Add(newCameraItem);
                matched.Add(newCameraItem);
            }
        }

        // Cameras left unmatched, whose ID is gone or which outnumber the new cameras with their
        // ID, are dropped. A snapshot is taken with ToList, so removing items inside the loop does
        // not change the collection being enumerated.
        foreach (var item in Items.OfType<CameraObject>().Where(x => !matched.Contains(x)).ToList())
        {
            Items.Remove(item);
        }
    }

    /// <summary>
    /// Groups items by exact runtime type, so only these five types survive, and subclasses of them
    /// are dropped. Inserting the reversed sequence at index 0 leaves them in listed order ahead of
    /// the cameras. In a WPF panel with equal z-index, later items render on top, so cameras and
    /// lines end up above the stage.
    /// </summary>
    private void SortAndInsertItems(List<Drawable> newItems)
    {
        if (newItems != null)
        {
            var orderedNewItems = new ObservableCollection<Drawable>(
                new[]
                {
                    typeof(StageObject),
                    typeof(NoTrackAreaObject),
                    typeof(FieldOfViewObject),
                    typeof(DetectionObjectObject),
                    typeof(LineObject)
                }.SelectMany(type => newItems.Where(item => item.GetType() == type)));

            foreach (var newItem in orderedNewItems.Reverse())
            {
                Items.Insert(0, newItem);
            }
        }
    }

    /// <summary>
    /// Builds every non-camera item from scratch, refreshes the camera items, then inserts the rest
    /// in front of the cameras. This order is needed because UpdateCameraItems removes everything
    /// that is not a camera.
    /// </summary>
    private void TransformItems(
        MachineStatus status,
        int activeRoleSetId,
        List<RoleSet> roleSets,
        List<Role> roles,
        Stage stage,
        List<NoTrackArea>? noTrackAreas,
        List<Camera> cameras,
        List<FieldOfView>? fieldOfViews,
        List<DetectionObject>? detectionObjects,
        List<TargetObject>? targetObjects,
        int objScale,
        Point point,
        double bestScale)
    {
        var newItems = new List<Drawable>();

        newItems.AddRange(CreateStageAndNoTrackAreas(stage, noTrackAreas, objScale, point));

        // Role information comes from the active role set only while the machine is Running.
        // Otherwise an empty RoleSet is used.
        var activeRoleSet = status == MachineStatus.Running
            ? roleSets.Find(x => x.Id == activeRoleSetId)!
            : new RoleSet();
        var cameraInformationList = AnalysisUtils.CreateAnalysisCameraInformationList(cameras, activeRoleSet, roles);

        var (newCameraList, newFieldOfViewList) = CreateCameraAndFieldOfViewItems(
            cameraInformationList, fieldOfViews, objScale, point, bestScale);
        newItems.AddRange(newFieldOfViewList);

        newItems.AddRange(CreateDetectionAndTargetLines(detectionObjects, targetObjects,
            cameraInformationList, objScale, point));

        // Must run before SortAndInsertItems, since it clears every non-camera item out of Items.
        UpdateCameraItems(newCameraList);

        SortAndInsertItems(newItems);
    }
}
