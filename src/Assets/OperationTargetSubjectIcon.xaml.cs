/*
 * User control with no behavior of its own; everything it displays is declared in its paired XAML
 * markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// OperationTargetSubjectIcon.xaml の相互作用ロジック
/// </summary>
public partial class OperationTargetSubjectIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// OperationTargetSubjectIcon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public OperationTargetSubjectIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
