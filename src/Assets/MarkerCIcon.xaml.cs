/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// MarkerCIcon.xaml の相互作用ロジック
/// </summary>
public partial class MarkerCIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// "MarkerCIcon"クラスのインスタンスを生成します。
    /// </summary>
    public MarkerCIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
