/*
 * Holds the string coordinate values that click-centering works with. PtzPositionBase keeps the
 * current pan, tilt and zoom bases, in the same form CameraProtocol.CreateClickCenteringQuery
 * takes them. DestinationPixel holds a converted pan and tilt target, as stored in
 * WebviewConvertResult.PixelList.
 */
namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// クリックセンタリングで使用する座標情報を格納するクラスです
/// </summary>
public class PtzPositionBase
{
    /// <summary>
    /// All three values are kept exactly as the strings passed in, with no parsing or range check.
    /// </summary>
    public PtzPositionBase(string panBase, string tiltBase, string zoomBase)
    {
        this.PanBase = panBase;
        this.TiltBase = tiltBase;
        this.ZoomBase = zoomBase;
    }

    /// <summary>
    /// パンベースのプロパティです。
    /// </summary>
    public string PanBase { get; set; }

    /// <summary>
    /// チルトベースのプロパティです。
    /// </summary>
    public string TiltBase { get; set; }

    /// <summary>
    /// ズームベースのプロパティです。
    /// </summary>
    public string ZoomBase { get; set; }
}

/// <summary>
/// クリックセンタリングまたはクリックボックスズーム座標変換APIの座標を格納するクラスです
/// </summary>
public class DestinationPixel
{
    /// <summary>
    /// Both targets stay strings, so any number parsing is left to the code that reads them.
    /// </summary>
    public DestinationPixel(string panDistnation, string tiltDistnation)
    {
        this.PanDistnation = panDistnation;
        this.TiltDistnation = tiltDistnation;
    }

    /// <summary>
    /// パンの移動先座標のプロパティです。
    /// </summary>
    public string PanDistnation { get; set; }

    /// <summary>
    /// チルトの移動先座標のプロパティです。
    /// </summary>
    public string TiltDistnation { get; set; }
}
