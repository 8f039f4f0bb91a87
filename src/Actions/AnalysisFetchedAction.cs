/*
 * A Redux action that delivers one fetched batch of analysis results to the store. Every list is
 * marked required, so the sender must set all six members in the object initializer, or the code
 * will not compile. The lists can still be empty, and the store receives them as given.
 */
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

public class AnalysisFetchedAction: IAction
{
    #region プロパティ

    /// <summary>
    /// ステージ設定
    /// </summary>
    public required Stage Stage { get; set; }

    /// <summary>
    /// TR除外領域 設定リスト
    /// </summary>
    public required List<NoTrackArea> NoTrackAreas { get; set; }

    /// <summary>
    /// The list of fields of view in the same fetched batch; like the others, it must be set.
    /// </summary>
    public required List<FieldOfView> FieldOfViews { get; set; }

    /// <summary>
    /// ターゲットの物体情報リスト
    /// </summary>
    public required List<TargetObject> TargetObjects { get; set; }

    /// <summary>
    /// 検出情報リスト
    /// </summary>
    public required List<DetectionObject> DetectionObjects { get; set; }

    /// <summary>
    /// 可視化の物体検出枠リスト
    /// </summary>
    public required List<VisualizationDetection> VisualizationDetections { get; set; }

    #endregion
}
