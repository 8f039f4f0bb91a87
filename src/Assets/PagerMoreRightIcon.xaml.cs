/*
 * User control with no behavior of its own; everything it displays is declared in its paired XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// PagerMoreRightIcon.xaml の相互作用ロジック
/// </summary>
public partial class PagerMoreRightIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// PagerMoreRightIcon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public PagerMoreRightIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
