/*
 * User control with no behavior of its own; everything it displays is declared in its XAML markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// OperationTargetFrameIcon.xaml の相互作用ロジック
/// </summary>
public partial class OperationTargetFrameIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// OperationTargetFrameIcon コントロールクラスの新しいインスタンスを初期化します。
    /// </summary>
    public OperationTargetFrameIcon()
    {
        // Builds the element tree from the XAML and is the constructor's only step, with no
        // trailing return.
        InitializeComponent();
    }
    #endregion
}
