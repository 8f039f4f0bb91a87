/*
 * User control with no behavior of its own; everything it displays is declared in its paired XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// PagerMoreLeftIcon.xaml の相互作用ロジック
/// </summary>
public partial class PagerMoreLeftIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// PagerMoreLeftIcon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public PagerMoreLeftIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
