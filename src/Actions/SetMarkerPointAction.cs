/*
 * A Redux action that names a marker for a camera, together with a required flag telling which
 * camera list it belongs to.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class SetMarkerPointAction: IAction
{
    #region プロパティ

    /// <summary>
    /// カメラID
    /// </summary>
    public int CameraId { get; set; }
    /// <summary>
    /// Marked required, so the sender must always choose between the overhead and the other
    /// cameras.
    /// </summary>
    public required bool IsOverheadCamera { get; set; }

    public int MarkerId { get; set; }

    #endregion
}
