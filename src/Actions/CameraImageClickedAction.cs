/*
 * A Redux action describing a click on a camera image. It holds the click point, two sizes, the
 * camera's MAC address and the starting pan, tilt and zoom values as strings. Every member has a
 * default, so an unset click reads as the point (0,0) with zero sizes.
 */
using System.Windows;
using Redux;

namespace RoleSettingApp.Actions;

public class CameraImageClickedAction: IAction
{
    /// <summary>
    /// Pointで指定された座標
    /// </summary>
    public Point Position { get; set; } = new(0, 0);

    /// <summary>
    /// Defaults to a zero size, so a sender that leaves it unset passes zero width and height.
    /// </summary>
    public Size ImageSize { get; set; } = new(0, 0);

    /// <summary>
    /// This second size is set apart from ImageSize, and it also defaults to zero.
    /// </summary>
    public Size ImageAreaSize { get; set; } = new(0, 0);

    /// <summary>
    /// Empty unless set, so a handler cannot tell which camera was clicked without it.
    /// </summary>
    public string MacAddress { get; set; } = string.Empty;

    /// <summary>
    /// 1回目のPan操作値
    /// </summary>
    public string PanBase { get; set; } = "0";

    /// <summary>
    /// 1回目のTilt操作値
    /// </summary>
    public string TiltBase { get; set; } = "0";

    /// <summary>
    /// 1回目のZoom操作値
    /// </summary>
    public string ZoomBase { get; set; } = "1000";
}
