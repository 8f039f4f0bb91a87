// Stand-in for WPF's System.Windows.Media.Imaging.BitmapCacheOption (tests only).
namespace System.Windows.Media.Imaging;

public enum BitmapCacheOption
{
    Default,
    OnDemand,
    OnLoad,
    None = OnDemand
}
