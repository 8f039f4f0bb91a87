/*
 * Turns a left-button press and release on an Image into a click report for a view-model command,
 * ignoring releases that moved beyond the system drag thresholds. Mouse down stores the position
 * and captures the mouse, mouse move tracks the latest point while captured, and mouse up
 * compares the positions, reports the click and releases capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Prism.Commands;

namespace RoleSettingApp.Interactions;

[TypeConstraint(typeof(Image))]
public class MouseClickedOnImageBehavior : Behavior<Image>
{
    private Point _startPoint;
    private Point _lastPoint;

    public static readonly DependencyProperty OnMouseUpCommandProperty =
        DependencyProperty.Register(nameof(OnMouseUpCommand), typeof(DelegateCommand<ClickedInfo>), typeof(MouseClickedOnImageBehavior));

    public DelegateCommand<ClickedInfo> OnMouseUpCommand
    {
        get => (DelegateCommand<ClickedInfo>)GetValue(OnMouseUpCommandProperty);
        set => SetValue(OnMouseUpCommandProperty, value);
    }

    internal void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        // This delta is measured from the press position stored by OnMouseDown.
        var dragDelta = e.GetPosition(AssociatedObject) - _startPoint;

        if (SystemParameters.MinimumHorizontalDragDistance >= Math.Abs(dragDelta.X) &&
            SystemParameters.MinimumVerticalDragDistance >= Math.Abs(dragDelta.Y))
        {
            var clickedInfo = new ClickedInfo();

            // Position and size are floored to whole units; a press at (10.7, 20.2) is reported as
            // (10, 20).
            clickedInfo.Position = new Point(Math.Floor(_startPoint.X), Math.Floor(_startPoint.Y));
            clickedInfo.ImageSize = new Size
            {
                Width = Math.Floor(AssociatedObject.ActualWidth),
                Height = Math.Floor(AssociatedObject.ActualHeight)
            };

            if (OnMouseUpCommand.CanExecute(clickedInfo)) OnMouseUpCommand.Execute(clickedInfo);
        }

        // Capture is released whether or not a click was reported.
        AssociatedObject.ReleaseMouseCapture();
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseLeftButtonDown += OnMouseDown;
        AssociatedObject.MouseLeftButtonUp += OnMouseUp;
        AssociatedObject.MouseMove += OnMouseMove;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        var currentPoint = e.GetPosition(AssociatedObject);

        if (AssociatedObject.IsMouseCaptured) _lastPoint = currentPoint;
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        _startPoint = e.GetPosition(AssociatedObject);
        AssociatedObject.CaptureMouse();
    }
}

/// <summary>
/// Click payload: the position inside the image and the image's rendered size at that moment. This
/// behavior does not fill MacAddress.
/// </summary>
public class ClickedInfo
{
    public Point Position { get; set; }

    public Size ImageSize { get; set; }

    public string MacAddress { get; set; }
}
