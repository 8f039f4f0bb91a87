/*
 * Draws slider ticks in its own OnRender without calling the base TickBar drawing. Range and
 * frequency come from the templated Slider when there is one. A tick list is built from explicit
 * Ticks or by stepping the frequency, zero is added when the range spans it, and the ticks are
 * drawn in ascending order. Tick height depends on whether a value is zero, a multiple of eight,
 * or neither. Number labels appear only for Top or Bottom placement at a frequency of exactly
 * four, styled from a "RangeAnnotationTextBlock" style when one is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RoleSettingApp.Style
{
    internal sealed class ValueBasedTickBar : TickBar
    {
        /// <summary>
        /// Defaults to true, and AffectsRender makes any change run OnRender again; this flag
        /// switches the whole labeled layout on or off.
        /// </summary>
        public static readonly DependencyProperty ShowTickLabelsProperty =
            DependencyProperty.Register(
                nameof(ShowTickLabels),
                typeof(bool),
                typeof(ValueBasedTickBar),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Hides only the number text: the labeled layout stays, and Bottom ticks are still pushed
        /// below the measured text height.
        /// </summary>
        public static readonly DependencyProperty ShowTickLabelTextProperty =
            DependencyProperty.Register(
                nameof(ShowTickLabelText),
                typeof(bool),
                typeof(ValueBasedTickBar),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool ShowTickLabels
        {
            get => (bool)GetValue(ShowTickLabelsProperty);
            set => SetValue(ShowTickLabelsProperty, value);
        }

        public bool ShowTickLabelText
        {
            get => (bool)GetValue(ShowTickLabelTextProperty);
            set => SetValue(ShowTickLabelTextProperty, value);
        }

        private const double BaseTickHeight = 4;
        private const double MajorTickHeight = 6;
        private const double ZeroTickHeight = 8;
        private const double ZeroTickThickness = 2;
        /// <summary>
        /// Labels appear only when the effective tick frequency equals this value within Epsilon,
        /// so a frequency of 4 shows labels but 2 or 8 does not.
        /// </summary>
        private const double LabelTickFrequency = 4;
        private const double LabelTopPadding = 1;
        private const double LabelTickGap = 2;
        private const double LabelFontSize = 10;
        /// <summary>
        /// Tolerance for every value comparison here, absorbing floating error from repeatedly
        /// adding the frequency.
        /// </summary>
        private const double Epsilon = 0.0000001;

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            var fill = Fill;
            // Without a Fill brush nothing is drawn, since both pens and the default label brush
            // come from it.
            if (fill == null)
            {
                return;
            }

            var (minimum, maximum) = GetEffectiveRange();
            var tickFrequency = GetEffectiveTickFrequency();
            var range = maximum - minimum;

            // NaN or infinite bounds, a non-positive frequency, an empty or inverted range, or a
            // zero-size bar draw nothing; this also keeps the later division by range safe.
            if (double.IsNaN(minimum) || double.IsNaN(maximum) || double.IsInfinity(minimum) || double.IsInfinity(maximum)
                || double.IsNaN(tickFrequency) || double.IsInfinity(tickFrequency) || tickFrequency <= 0
                || double.IsNaN(range) || range <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            var ticks = GetTicks(minimum, maximum, tickFrequency);
            // Zero is added whenever the range spans it: min -5, max 10 and frequency 4 give -5,
            // -1, 3, 7, 10 and then 0, so the emphasized zero tick always appears.
            if (minimum <= 0 && maximum >= 0 && !ContainsValue(ticks, 0))
            {
                ticks.Add(0);
            }

            if (ticks.Count == 0)
            {
                return;
            }

            var basePen = new Pen(fill, 1);
            basePen.Freeze();

            var zeroPen = new Pen(fill, ZeroTickThickness);
            zeroPen.Freeze();

            // Labels default to Segoe UI, LabelFontSize and Fill, and the annotation style
            // overrides these when it resolves.
            var showLabels = ShouldShowTickLabels(tickFrequency);
            var typeface = new Typeface("Segoe UI");
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            var labelFontSize = LabelFontSize;
            var labelBrush = fill;
            TryApplyRangeAnnotationLabelStyle(ref typeface, ref labelFontSize, ref labelBrush, fill);

            // Sorting is needed because zero may have been appended at the end of the list.
            foreach (var tick in ticks.OrderBy(x => x))
            {
                // Explicit Ticks may lie outside the range; these are skipped, with Epsilon slack
                // at both ends.
                if (tick < minimum - Epsilon || tick > maximum + Epsilon)
                {
                    continue;
                }

                var isZeroTick = Math.Abs(tick) < Epsilon;
                // Values such as -16, 8 and 24 are major; zero is excluded because it has its own
                // height and thicker pen.
                var isMajorTick = !isZeroTick && IsMultipleOf(tick, 8);
                var tickHeight = isZeroTick ? ZeroTickHeight : (isMajorTick ? MajorTickHeight : BaseTickHeight);
                var pen = isZeroTick ? zeroPen : basePen;

                if (showLabels)
                {
                    DrawTickWithLabel(dc, pen, typeface, labelFontSize, labelBrush, pixelsPerDip, tick, tickHeight, minimum, range);
                }
                else
                {
                    DrawTick(dc, pen, tick, tickHeight, minimum, range);
                }
            }
        }

        private bool ContainsValue(List<double> values, double target)
        {
            // Linear scan with Epsilon tolerance, so values that differ only by rounding error
            // count as duplicates.
            return values.Any(x => Math.Abs(x - target) < Epsilon);
        }

        private bool IsMultipleOf(double value, double divisor)
        {
            // For example, 24 / 8 = 3 gives true, and 20 / 8 = 2.5 gives false.
            var quotient = value / divisor;
            return Math.Abs(quotient - Math.Round(quotient)) < Epsilon;
        }

        private string FormatTickValue(double value)
        {
            // Near-integers print as integers, so 3.99999999999 shows as 4; other values show at
            // most two decimals, such as 1.2 as "1.2", using the current culture's separator.
            return Math.Abs(value - Math.Round(value)) < Epsilon
                ? Math.Round(value).ToString(CultureInfo.CurrentCulture)
                : value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        private (double minimum, double maximum) GetEffectiveRange()
        {
            // Inside a Slider template the Slider's own Minimum and Maximum are used, not the
            // bar's properties.
            if (TemplatedParent is System.Windows.Controls.Slider slider)
            {
                return (slider.Minimum, slider.Maximum);
            }

            return (Minimum, Maximum);
        }

        private double GetEffectiveTickFrequency()
        {
            // Same precedence as GetEffectiveRange, so the labeling test follows the Slider's
            // TickFrequency.
            if (TemplatedParent is System.Windows.Controls.Slider slider)
            {
                return slider.TickFrequency;
            }

            return TickFrequency;
        }

        private bool ShouldShowTickLabels(double tickFrequency)
        {
            // Vertical placements never get labels, because DrawTickWithLabel lays ticks out along
            // the width only.
            var isHorizontalPlacement = Placement == TickBarPlacement.Top || Placement == TickBarPlacement.Bottom;
            return ShowTickLabels && isHorizontalPlacement && Math.Abs(tickFrequency - LabelTickFrequency) < Epsilon;
        }

        private void TryApplyRangeAnnotationLabelStyle(
            ref Typeface typeface,
            ref double labelFontSize,
            ref Brush labelBrush,
            Brush fallbackBrush)
        {
            // Any exception is swallowed so a bad style never stops the ticks from drawing; values
            // assigned before the failure are kept.
            try
            {
                // Prefer the resource from the visual's local resource scope, then fallback to app-level scope.
                var styleObject = TryFindResource("RangeAnnotationTextBlock") ?? Application.Current?.TryFindResource("RangeAnnotationTextBlock");
                if (styleObject is not System.Windows.Style annotationStyle)
                {
                    return;
                }

                // A detached TextBlock resolves the style's setters, and any IsEnabled triggers it
                // has, for this bar's current enabled state.
                var textBlock = new TextBlock { Style = annotationStyle };
                textBlock.IsEnabled = IsEnabled;

                labelFontSize = textBlock.FontSize;
                // A null Foreground falls back to the Fill brush.
                labelBrush = textBlock.Foreground ?? fallbackBrush;
                typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            }
            catch
            {
            }
        }

        private void DrawTickWithLabel(
            DrawingContext dc,
            Pen pen,
            Typeface typeface,
            double labelFontSize,
            Brush labelBrush,
            double pixelsPerDip,
            double tick,
            double tickHeight,
            double minimum,
            double range)
        {
            // Half of ReservedSpace is an inset on each side. With width 200, ReservedSpace 20,
            // minimum 0, range 16 and tick 4, x = 10 + 180 × 0.25 = 55.
            var reservedSpace = ReservedSpace * 0.5;
            var availableWidth = Math.Max(0, ActualWidth - ReservedSpace);
            var ratio = (tick - minimum) / range;
            var x = reservedSpace + availableWidth * ratio;

            var text = new FormattedText(
                FormatTickValue(tick),
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                labelFontSize,
                labelBrush,
                pixelsPerDip);

            // The label is centered over the tick, then clamped inside the bar: at x 55 with text
            // width 10, textX is 50.
            var textX = Math.Round(x - text.Width * 0.5);
            var minTextX = 0;
            var maxTextX = Math.Max(0, ActualWidth - text.Width);
            if (textX < minTextX)
            {
                textX = minTextX;
            }
            else if (textX > maxTextX)
            {
                textX = maxTextX;
            }

            // Text that is not drawn is still measured, so tick positions stay the same whether or
            // not the text shows.
            if (ShowTickLabelText)
            {
                dc.DrawText(text, new System.Windows.Point(textX, LabelTopPadding));
            }
            // Bottom ticks start just below the label band: top padding, then text height, then
            // the gap.
            var tickStart = LabelTopPadding + text.Height + LabelTickGap;
            // The +0.5 centers a one-unit line on a pixel so it renders crisp instead of
            // straddling two pixels.
            var lineX = Math.Round(x) + 0.5;
            if (Placement == TickBarPlacement.Bottom)
            {
                dc.DrawLine(pen, new System.Windows.Point(lineX, tickStart), new System.Windows.Point(lineX, tickStart + tickHeight));
            }
            else
            {
                // Top ticks rise from one unit above the bottom edge.
                var y = Math.Max(0, ActualHeight - 1);
                dc.DrawLine(pen, new System.Windows.Point(lineX, y - tickHeight), new System.Windows.Point(lineX, y));
            }
        }

        private void DrawTick(DrawingContext dc, Pen pen, double tick, double tickHeight, double minimum, double range)
        {
            // Same mapping as the labeled path, but measured along the height for Left and Right
            // placements.
            var reservedSpace = ReservedSpace * 0.5;
            var isHorizontalPlacement = Placement == TickBarPlacement.Top || Placement == TickBarPlacement.Bottom;
            var span = isHorizontalPlacement ? ActualWidth : ActualHeight;
            var availableSpace = Math.Max(0, span - ReservedSpace);
            var ratio = (tick - minimum) / range;
            var position = reservedSpace + availableSpace * ratio;

            if (isHorizontalPlacement)
            {
                var x = Math.Round(position) + 0.5;
                if (Placement == TickBarPlacement.Bottom)
                {
                    // Bottom ticks hang down from the top edge, and Top ticks rise from the bottom
                    // edge.
                    dc.DrawLine(pen, new System.Windows.Point(x, 0), new System.Windows.Point(x, tickHeight));
                }
                else
                {
                    var y = ActualHeight - tickHeight;
                    dc.DrawLine(pen, new System.Windows.Point(x, y), new System.Windows.Point(x, ActualHeight));
                }

                return;
            }

            var yPosition = Math.Round(span - position) + 0.5;
            // Left ticks reach the right edge, and Right ticks start at the left edge.
            if (Placement == TickBarPlacement.Left)
            {
                var x = ActualWidth - tickHeight;
                dc.DrawLine(pen, new System.Windows.Point(x, yPosition), new System.Windows.Point(ActualWidth, yPosition));
            }
            else
            {
                dc.DrawLine(pen, new System.Windows.Point(0, yPosition), new System.Windows.Point(tickHeight, yPosition));
            }
        }

        private List<double> GetTicks(double minimum, double maximum, double tickFrequency)
        {
            var ticks = new List<double>();

            // Respect explicit ticks only when they are present in the bar itself.
            var explicitTicks = Ticks;
            // A non-empty Ticks collection replaces frequency stepping entirely; its values are
            // copied as-is, possibly unsorted or out of range, and OnRender handles both.
            if (explicitTicks != null && explicitTicks.Count > 0)
            {
                foreach (var tick in Ticks)
                {
                    ticks.Add(tick);
                }

                return ticks;
            }

            // OnRender never passes a non-positive frequency, but here it yields just the two
            // endpoints.
            if (tickFrequency <= 0)
            {
                ticks.Add(minimum);
                if (!ContainsValue(ticks, maximum))
                {
                    ticks.Add(maximum);
                }

                return ticks;
            }

            ticks.Add(minimum);

            var value = minimum + tickFrequency;
            var safetyCount = 0;
            // Stepping stops just short of maximum so a near-equal last step is not doubled, and
            // the 100000 cap bounds the loop for a tiny frequency; min 0, max 10, frequency 4
            // steps to 0, 4, 8.
            while (value < maximum - Epsilon && safetyCount < 100000)
            {
                ticks.Add(value);
                value += tickFrequency;
                safetyCount++;
            }

            // Maximum is always the final tick even when off the grid, so the example ends 0, 4,
            // 8, 10.
            if (!ContainsValue(ticks, maximum))
            {
                ticks.Add(maximum);
            }

            return ticks;
        }
    }
}
