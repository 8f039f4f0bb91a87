/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// MarkerIcon.xaml の相互作用ロジック
/// </summary>
public partial class MarkerIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// "MarkerIcon"クラスのインスタンスを生成します。
    /// </summary>
    public MarkerIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
