// Stand-in for WPF's System.Windows.Point (tests only): a point given by its coordinates.
namespace System.Windows;

public struct Point
{
    public Point(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double X { get; set; }

    public double Y { get; set; }
}
