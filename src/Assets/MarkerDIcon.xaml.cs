/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// MarkerDIcon.xaml の相互作用ロジック
/// </summary>
public partial class MarkerDIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// "MarkerDIcon"クラスのインスタンスを生成します。
    /// </summary>
    public MarkerDIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
