/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// MonitorIcon.xaml の相互作用ロジック
/// </summary>
public partial class MonitorIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// MonitorIcon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public MonitorIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
