/*
 * A Redux action listing camera IDs to poll. A required flag tells the store which camera list the
 * IDs belong to.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class CameraListConnectInitializedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// PollingするカメラのIDリスト
    /// </summary>
    public List<int>? Ids { get; set; }
    /// <summary>
    /// Required, so every sender must say which list the IDs belong to; Ids itself may be null.
    /// </summary>
    public required bool IsOverheadCam { get; set; }

    #endregion
}
