/*
 * Draws two arrows and a shaded band on ArrowCanvas that connect the thumbs of the upper and lower
 * two-handle sliders. Every trigger (view-model link or value changes, thumb drags, resizes,
 * loading of the control and of both sliders) runs UpdateArrows. UpdateArrows clears both the
 * forward and reverse drawings and reads each thumb's center and each track's centerline in canvas
 * coordinates. It then draws straight arrows (lower to lower, upper to upper) or crossed arrows
 * (lower to upper, upper to lower), depending on IsForwardLink. When the sliders are not ready or
 * a position cannot be read, it requeues itself on the dispatcher at Render priority, and
 * _retryCount is shared by all triggers and reset on success or on a link or value change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace RoleSettingApp.Views
{
    public partial class RoleDetailFollowerTargetSizeRange : UserControl
    {
        // 初始化
        #region

        #region
        #region

        private const int MaxRetryCount = 10;           // 最大重试次数
        private const double ThumbMargin = 2;            // 箭头偏移量
        private const double ArrowAngle = 30;            // 箭头角度
        private const double ArrowLength = 8;          // 箭头长度
        /// <summary>
        /// Distance the arrow tip stops short of the target thumb center, measured back along the
        /// arrow direction.
        /// </summary>
        private const double ArrowTipOffset = 8;        // 箭头顶点距离滑块偏移量
        /// <summary>
        /// Width of the arrow head across its base, split evenly on both sides of the shaft.
        /// </summary>
        private const double ArrowHeadWidth = 7;       // 箭头头部宽度
        /// <summary>
        /// Length of the arrow head along the shaft, from tip back to base.
        /// </summary>
        private const double ArrowHeadHeight = 6;        // 箭头头部高度

        /// <summary>
        /// Shared by every path into UpdateArrows, so retries from different triggers count against
        /// the same cap.
        /// </summary>
        private int _retryCount = 0;                     // 当前重试次数

        /// <summary>
        /// Used both as the near-parallel threshold in CalculateLineIntersection and as the minimum
        /// arrow length in DrawArrow.
        /// </summary>
        private const double LineIntersectionTolerance = 0.0001;       // 交点计算
        #endregion
        #region

        /// <summary>
        /// Counts Loaded events raised by the two sliders; the first draw from this path happens
        /// once the count reaches 2.
        /// </summary>
        private int _loadedSliderCount = 0;                     // 已加载的滑块数

        /// <summary>
        /// 滑块轨道信息
        /// </summary>
        private struct SliderTrackInfo
        {
            /// <summary>
            /// False when the track rectangle was not found or the transform to the canvas failed;
            /// Y is the track centerline and LeftX/RightX its ends, all in ArrowCanvas coordinates.
            /// </summary>
            public bool IsValid { get; set; }
            public double Y { get; set; }
            public double LeftX { get; set; }
            public double RightX { get; set; }
        }
        /// <summary>
        /// 滑块信息
        /// </summary>
        private struct ThumbPositionInfo
        {
            public bool IsValid { get; set; }
            /// <summary>
            /// Center is in ArrowCanvas coordinates; Radius is half of the thumb's larger
            /// dimension.
            /// </summary>
            public Point Center { get; set; }
            public double Radius { get; set; }
        }
        #endregion
        #endregion
        // 构造函数
        public RoleDetailFollowerTargetSizeRange()
        {
            InitializeComponent();
            // Load, resize and DataContext changes are the three control-level triggers for
            // redrawing.
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
            DataContextChanged += OnDataContextChanged;
        }
        #endregion
        // 事件处理
        #region
        // 数据上下文变化
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ViewModels.RoleDetailFollowerTargetSizeRangeViewModel oldViewModel)
            {
                // Detaching from the old view model stops it from redrawing this control after it
                // has been replaced.
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            if (e.NewValue is ViewModels.RoleDetailFollowerTargetSizeRangeViewModel newViewModel)
            {
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Runs at once; if the sliders are not loaded yet, UpdateArrows falls into the
                // retry path instead of drawing.
                UpdateArrows();
            }
        }
        // 视图模型属性变化
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModels.RoleDetailFollowerTargetSizeRangeViewModel.IsForwardLink) ||
                e.PropertyName == nameof(ViewModels.RoleDetailFollowerTargetSizeRangeViewModel.IsReverseLink))
            {
                _retryCount = 0;
                // Queued at Render priority instead of run inline, so pending Normal and DataBind
                // dispatcher work from the mode switch is processed before positions are read.
                Dispatcher.InvokeAsync(UpdateArrows, DispatcherPriority.Render);
            }
            else if (e.PropertyName == nameof(ViewModels.RoleDetailFollowerTargetSizeRangeViewModel.LinkedFollowerTargetSizeRangeUpperValue) ||
                e.PropertyName == nameof(ViewModels.RoleDetailFollowerTargetSizeRangeViewModel.LinkedFollowerTargetSizeRangeLowerValue))
            {
                _retryCount = 0;
                // A value change is queued at Render priority so thumb positions are read after layout.
                Dispatcher.InvokeAsync(UpdateArrows, DispatcherPriority.Render);
            }
        }
        // 初始化
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SubscribeToSliderChanges();
            // 初始化时启动箭头更新
            if (DataContext is ViewModels.RoleDetailFollowerTargetSizeRangeViewModel viewModel)
            {
                // Removing before adding keeps exactly one subscription even when
                // OnDataContextChanged already attached the handler.
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
                Dispatcher.InvokeAsync(UpdateArrows, DispatcherPriority.Render);
            }
        }
        // 大小变化
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateArrows();
        }
        // 订阅滑块变化
        private void SubscribeToSliderChanges()
        {
            if (UpperSlider != null)
            {
                // Passing true for handledEventsToo makes drag deltas arrive even when the slider
                // or thumb marks the event handled.
                UpperSlider.AddHandler(
                    System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                    new System.Windows.Controls.Primitives.DragDeltaEventHandler(OnSliderValueChanged),
                    true
                );

                // 添加加载事件处理器，监听滑块加载完成
                UpperSlider.Loaded += OnSliderLoaded;
            }

            if (LowerSlider != null)
            {
                LowerSlider.AddHandler(
                    System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                    new System.Windows.Controls.Primitives.DragDeltaEventHandler(OnSliderValueChanged),
                    true
                );

                LowerSlider.Loaded += OnSliderLoaded;
            }
        }
        // 滑块加载完成事件处理
        private void OnSliderLoaded(object sender, RoutedEventArgs e)
        {
            // Each slider's Loaded adds one; with two sliders the count reaches 2 once both have
            // loaded.
            _loadedSliderCount++;

            // 当两个滑块都加载完成时，更新箭头位置
            if (_loadedSliderCount >= 2)
            {
                UpdateArrows();
            }
        }
        #endregion
        // 周期处理
        #region
        // 滑块值变化事件处理
        private void OnSliderValueChanged(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            UpdateArrows();
        }
        // 更新箭头
        private void UpdateArrows()
        {
            // Both modes are cleared every time so that, after a switch, only the active mode's
            // arrows and band remain.
            ClearForwardArrows();
            ClearReverseArrows();

            if (!ValidateSliders())
            {
                // Not-ready sliders are treated like a failed draw and rescheduled.
                RetryUpdateArrows();
                return;
            }

            try
            {
                // Forward mode is also chosen when DataContext is not the expected view model,
                // because GetIsForwardLink returns true in that case.
                bool result = GetIsForwardLink() ? UpdateForwardArrows() : UpdateReverseArrows();
                if (!result)
                {
                    // Converts a false result (a thumb or track position could not be read) into
                    // the same catch-and-retry path as an exception thrown while drawing.
                    throw new InvalidOperationException("Failed to update arrows");
                }
                // A successful draw restores the full retry budget for later failures.
                _retryCount = 0;
            }
            catch
            {
                RetryUpdateArrows();
            }
        }
        private bool ValidateSliders()
        {
            // IsLoaded is required because thumbs and tracks have no usable layout before the
            // sliders load.
            return UpperSlider != null && LowerSlider != null && ArrowCanvas != null &&
                   (UpperSlider as FrameworkElement)?.IsLoaded == true &&
                   (LowerSlider as FrameworkElement)?.IsLoaded == true;
        }
        // 获取是否正向链接
        private bool GetIsForwardLink()
        {
            // True when there is no view model of the expected type; otherwise the view model's
            // IsForwardLink decides.
            return !(DataContext is ViewModels.RoleDetailFollowerTargetSizeRangeViewModel viewModel) ||
                    viewModel.IsForwardLink;
        }
        // 重试更新箭头
        private void RetryUpdateArrows()
        {
            // Once _retryCount reaches MaxRetryCount nothing more is queued, and drawing resumes
            // only on the next trigger.
            if (_retryCount < MaxRetryCount)
            {
                _retryCount++;
                Dispatcher.InvokeAsync(UpdateArrows, DispatcherPriority.Render);
            }
        }
        // 更新正向箭头
        private bool UpdateForwardArrows()
        {
            // 获取滑块位置信息
            if (!TryGetAllThumbPositions(out var upperLowerInfo, out var upperUpperInfo,
                                         out var lowerLowerInfo, out var lowerUpperInfo))
                return false;

            // 获取轨道信息
            if (!TryGetSliderTracks(out var upperTrack, out var lowerTrack))
                return false;

            // 计算箭头起点和终点（正向）
            var upperLowerArrowStart = GetArrowStartPoint(upperLowerInfo);
            // Forward pairing: the upper slider's lower thumb points to the lower slider's lower
            // thumb, and upper points to upper below.
            var lowerLowerArrowEnd = GetArrowEndPoint(lowerLowerInfo);

            // 绘制下箭头
            DrawArrow(ForwardLowerArrowGeometry, upperLowerArrowStart, lowerLowerArrowEnd);

            var upperUpperArrowStart = GetArrowStartPoint(upperUpperInfo);
            var lowerUpperArrowEnd = GetArrowEndPoint(lowerUpperInfo);

            // 绘制上箭头
            DrawArrow(ForwardUpperArrowGeometry, upperUpperArrowStart, lowerUpperArrowEnd);

            // 使用统一的填充更新方法（正向）
            UpdateForwardFillPolygon(ForwardFillPolygon,
                               upperLowerArrowStart, upperUpperArrowStart,
                                lowerUpperArrowEnd, lowerLowerArrowEnd,
                                upperTrack, lowerTrack);

            return true;
        }
        // 更新反向箭头
        private bool UpdateReverseArrows()
        {
            // 获取滑块位置信息
            if (!TryGetAllThumbPositions(out var upperLowerInfo, out var upperUpperInfo,
                                        out var lowerLowerInfo, out var lowerUpperInfo))
                return false;

            // 获取轨道信息
            if (!TryGetSliderTracks(out var upperTrack, out var lowerTrack))
                return false;

            // 计算箭头起点和终点（反向）
            var upperLowerArrowStart = GetArrowStartPoint(upperLowerInfo);
            // Reverse pairing crosses over: the upper slider's lower thumb points to the lower
            // slider's upper thumb, and its upper thumb points to the lower thumb.
            var lowerUpperArrowEnd = GetArrowEndPoint(lowerUpperInfo);

            // 绘制下箭头
            DrawArrow(ReverseLowerArrowGeometry, upperLowerArrowStart, lowerUpperArrowEnd);

            var upperUpperArrowStart = GetArrowStartPoint(upperUpperInfo);
            var lowerLowerArrowEnd = GetArrowEndPoint(lowerLowerInfo);

            // 绘制上箭头
            DrawArrow(ReverseUpperArrowGeometry, upperUpperArrowStart, lowerLowerArrowEnd);

            // 使用统一的填充更新方法（反向）
            UpdateReverseFillPolygon(ReverseFillPolygon,
                               upperLowerArrowStart, upperUpperArrowStart,
                lowerUpperArrowEnd, lowerLowerArrowEnd,
                upperTrack, lowerTrack);

            return true;
        }

        // 获取滑块位置信息
        private bool TryGetAllThumbPositions(
            out ThumbPositionInfo upperLower, out ThumbPositionInfo upperUpper,
            out ThumbPositionInfo lowerLower, out ThumbPositionInfo lowerUpper)
        {
            // Thumbs are looked up by the names "LowerThumb" and "UpperThumb" on each slider.
            upperLower = GetThumbPositionInfo(UpperSlider, "LowerThumb", ArrowCanvas);
            upperUpper = GetThumbPositionInfo(UpperSlider, "UpperThumb", ArrowCanvas);
            lowerLower = GetThumbPositionInfo(LowerSlider, "LowerThumb", ArrowCanvas);
            lowerUpper = GetThumbPositionInfo(LowerSlider, "UpperThumb", ArrowCanvas);

            // All four thumbs must resolve; one missing thumb makes the whole draw fail and retry.
            return upperLower.IsValid && upperUpper.IsValid &&
                   lowerLower.IsValid && lowerUpper.IsValid;
        }

        // 获取滑块轨道信息
        private bool TryGetSliderTracks(out SliderTrackInfo upperTrack, out SliderTrackInfo lowerTrack)
        {
            upperTrack = GetSliderTrackInfo(UpperSlider, ArrowCanvas);
            lowerTrack = GetSliderTrackInfo(LowerSlider, ArrowCanvas);

            return upperTrack.IsValid && lowerTrack.IsValid;
        }
        #endregion
        // 计算
        #region
        // 清除箭头
        private void ClearForwardArrows()
        {
            ForwardLowerArrowGeometry?.Figures.Clear();
            ForwardUpperArrowGeometry?.Figures.Clear();
            ForwardFillPolygon?.Points.Clear();
        }
        // 清除箭头
        private void ClearReverseArrows()
        {
            ReverseLowerArrowGeometry?.Figures.Clear();
            ReverseUpperArrowGeometry?.Figures.Clear();
            ReverseFillPolygon?.Points.Clear();
        }
        // 获取滑块轨道信息
        private SliderTrackInfo GetSliderTrackInfo(FrameworkElement slider, Canvas targetCanvas)
        {
            // A null slider or canvas yields an invalid track instead of throwing.
            if (slider == null || targetCanvas == null)
                return new SliderTrackInfo { IsValid = false };

            try
            {
                // 获取轨道（CustomSliderTwoKnobsUpDownIcon 中的背景轨道）
                var trackRectangle = FindVisualChild<Rectangle>(slider);
                // The first Rectangle found depth-first in the slider's visual tree is taken as
                // the track.
                if (trackRectangle == null)
                    return new SliderTrackInfo { IsValid = false };

                // 获取轨道中心Y坐标
                double trackCenterY = trackRectangle.ActualHeight / 2;

                // 转换到 Canvas 坐标系
                var trackTransform = trackRectangle.TransformToVisual(targetCanvas);
                // Maps the vertical middle of the rectangle's left and right edges into canvas
                // space; Y comes from the left point only.
                var leftPoint = trackTransform.Transform(new Point(0, trackCenterY));
                var rightPoint = trackTransform.Transform(new Point(trackRectangle.ActualWidth, trackCenterY));

                return new SliderTrackInfo
                {
                    IsValid = true,
                    Y = leftPoint.Y,
                    LeftX = leftPoint.X,
                    RightX = rightPoint.X
                };
            }
            catch
            {
                return new SliderTrackInfo { IsValid = false };
            }
        }

        // 更新正向填充区域
        private void UpdateForwardFillPolygon(Polygon polygon,
            Point upperLowerArrowStart, Point upperUpperArrowStart,
            Point lowerUpperArrowEnd, Point lowerLowerArrowEnd,
            SliderTrackInfo upperSliderTrack, SliderTrackInfo lowerSliderTrack)
        {
            if (polygon == null) return;

            // 轨道到轨道的距离：从轨道边缘到轨道边缘
            int trackRadius = 16; // 滑块半径
            // The band's top corners sit trackRadius + radian = 50 below the upper track
            // centerline, e.g. an upper track at Y=20 puts them at Y=70; points run down the lower
            // arrow, along the lower track between the lower thumbs' X positions, and back up the
            // upper arrow.
            int radian = 34;

            // 填充区域的多边形点
            polygon.Points = new PointCollection
            {
                new Point(upperLowerArrowStart.X, upperSliderTrack.Y + trackRadius + radian),
                upperLowerArrowStart,
                lowerLowerArrowEnd,
                new Point(lowerLowerArrowEnd.X, lowerSliderTrack.Y),
                new Point(lowerUpperArrowEnd.X, lowerSliderTrack.Y),
                lowerUpperArrowEnd,
                upperUpperArrowStart,
                new Point(upperUpperArrowStart.X, upperSliderTrack.Y + trackRadius + radian),
            };
        }
        // 更新反向填充区域
        private void UpdateReverseFillPolygon(Polygon polygon,
            Point upperLowerStart, Point upperUpperStart,
            Point lowerUpperEnd, Point lowerLowerEnd,
            SliderTrackInfo upperTrack, SliderTrackInfo lowerTrack)
        {
            if (polygon == null) return;

            // 直接计算线段交点
            var intersectionPoint = CalculateLineIntersection(upperLowerStart, lowerUpperEnd,
                                                            upperUpperStart, lowerLowerEnd);

            // 如果没有交点（平行线），则隐藏填充区域
            if (intersectionPoint == null)
            {
                // With parallel arrows there is no crossing point, so the band is left empty.
                polygon.Points.Clear();
                return;
            }

            // 设置填充规则
            polygon.FillRule = FillRule.Nonzero;

            // 轨道到轨道的距离：从轨道边缘到轨道边缘
            int trackRadius = 16; // 滑块半径
            // The polygon passes through the crossing point twice, giving two triangles that meet
            // at the intersection, one on the upper side and one on the lower track side; the top
            // corners use the same 50-unit offset as the forward band.
            int radian = 34;

            // 反向填充区域的多边形点（包含交点）
            polygon.Points = new PointCollection
            {
                new Point(upperLowerStart.X, upperTrack.Y + trackRadius + radian),
                upperLowerStart,
                intersectionPoint.Value,
                lowerUpperEnd,
                new Point(lowerUpperEnd.X, lowerTrack.Y),
                new Point(lowerLowerEnd.X, lowerTrack.Y),
                lowerLowerEnd,
                intersectionPoint.Value,
                upperUpperStart,
                new Point(upperUpperStart.X, upperTrack.Y + trackRadius + radian),
            };
        }
        // 计算线段交点（返回交点，如果平行返回null）
        private Point? CalculateLineIntersection(Point line1Start, Point line1End, Point line2Start, Point line2End)
        {
            // 计算交点系数
            double denominator = (line1Start.X - line1End.X) * (line2Start.Y - line2End.Y) - (line1Start.Y - line1End.Y) * (line2Start.X - line2End.X);

            // The denominator is the 2D cross product of the two direction vectors, so near zero
            // means parallel or zero-length lines.
            if (Math.Abs(denominator) < LineIntersectionTolerance)
            {
                // 平行线，无交点
                return null;
            }

            double t = ((line1Start.X - line2Start.X) * (line2Start.Y - line2End.Y) - (line1Start.Y - line2Start.Y) * (line2Start.X - line2End.X)) / denominator;

            // 计算交点
            double intersectionX = line1Start.X + t * (line1End.X - line1Start.X);
            double intersectionY = line1Start.Y + t * (line1End.Y - line1Start.Y);

            return new Point(intersectionX, intersectionY);
        }
        // 获取滑块位置信息
        private ThumbPositionInfo GetThumbPositionInfo(FrameworkElement slider, string thumbName, Canvas targetCanvas)
        {
            System.Windows.Controls.Primitives.Thumb thumb;

            // 对于 CustomSliderTwoKnobsUpDownIcon 使用 GetThumb 方法
            if (slider is Extentions.CustomSliderTwoKnobsUpDownIcon customSlider)
            {
                // Custom sliders expose their thumbs through GetThumb; other sliders are searched
                // by name in the visual tree.
                thumb = customSlider.GetThumb(thumbName);
            }
            else
            {
                // 对于标准滑块，使用视觉树查找
                thumb = FindVisualChild<System.Windows.Controls.Primitives.Thumb>(slider, thumbName);
            }

            // A zero-sized thumb has not been laid out yet, so it counts as invalid and leads to a
            // retry.
            if (thumb == null || thumb.ActualWidth == 0 || thumb.ActualHeight == 0 || targetCanvas == null)
                return new ThumbPositionInfo { IsValid = false };

            try
            {
                // 直接获取滑块在目标Canvas中的位置
                // TransformToVisual 会自动处理所有嵌套容器的偏移
                var transform = thumb.TransformToVisual(targetCanvas);
                // The thumb's own center is transformed into ArrowCanvas coordinates.
                var thumbCenter = transform.Transform(new Point(thumb.ActualWidth / 2, thumb.ActualHeight / 2));

                // Half the larger side, e.g. a 20x16 thumb gives radius 10.
                double radius = Math.Max(thumb.ActualWidth, thumb.ActualHeight) / 2;

                return new ThumbPositionInfo
                {
                    IsValid = true,
                    Center = thumbCenter,
                    Radius = radius
                };
            }
            catch
            {
                return new ThumbPositionInfo { IsValid = false };
            }
        }
        // 获取箭头起点
        private Point GetArrowStartPoint(ThumbPositionInfo thumbInfo)
        {
            // Arrows start exactly at the source thumb's center.
            return new Point(thumbInfo.Center.X, thumbInfo.Center.Y);
        }
        // 获取箭头终点
        private Point GetArrowEndPoint(ThumbPositionInfo thumbInfo)
        {
            // The end is the target thumb center; DrawArrow pulls the tip back by ArrowTipOffset
            // from here.
            return new Point(thumbInfo.Center.X, thumbInfo.Center.Y);
        }
        // 绘制箭头
        private void DrawArrow(PathGeometry geometry, Point start, Point end)
        {
            // Clearing again here is needed because DrawArrow may also be called without
            // UpdateArrows clearing first.
            if (geometry == null) return;

            // 清除旧路径
            geometry.Figures.Clear();

            // 计算方向向量
            var direction = end - start;
            var length = direction.Length;

            // A zero-length arrow leaves the geometry empty instead of normalizing a zero vector.
            if (length < LineIntersectionTolerance) return;

            // 归一化方向
            direction.Normalize();

            // 箭头顶点（距离滑块 8）
            var arrowHeadPoint = end - direction * ArrowTipOffset;

            // 箭头尾部中点
            var arrowBaseCenter = arrowHeadPoint - direction * ArrowHeadHeight;

            // 垂直方向
            var perpendicular = new Vector(-direction.Y, direction.X);
            // Example: start (0,0), end (0,100) gives direction (0,1), tip (0,92), base center
            // (0,86), perpendicular (-1,0), and base corners (-3.5,86) and (3.5,86).
            double halfWidth = ArrowHeadWidth / 2;

            // 箭头尾部两角
            var arrowBaseLeft = arrowBaseCenter + perpendicular * halfWidth;
            var arrowBaseRight = arrowBaseCenter - perpendicular * halfWidth;

            // 添加线段图形
            var lineFigure = new PathFigure
            {
                StartPoint = start,
                Segments = { new LineSegment(arrowHeadPoint, true) }
            };
            // The shaft runs from start to the tip, so it ends inside the arrow head.
            geometry.Figures.Add(lineFigure);

            // 添加箭头头部（三角形）
            var arrowFigure = new PathFigure
            {
                StartPoint = arrowHeadPoint,
                IsClosed = true
            };
            // The closed figure tip → left corner → right corner forms the filled triangle.
            arrowFigure.Segments.Add(new LineSegment(arrowBaseLeft, true));
            arrowFigure.Segments.Add(new LineSegment(arrowBaseRight, true));
            geometry.Figures.Add(arrowFigure);
        }
        #endregion

        /// <summary>
        /// Depth-first pre-order search that returns the first match, or null for a null parent or
        /// when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild)
                {
                    // A null name accepts any T; otherwise only a FrameworkElement with that exact
                    // Name matches, and non-matching children are still searched below.
                    if (childName == null ||
                        (child as FrameworkElement)?.Name == childName)
                    {
                        return typedChild;
                    }
                }

                T childOfChild = FindVisualChild<T>(child, childName);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }
    }
}
