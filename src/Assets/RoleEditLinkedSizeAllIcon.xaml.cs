/*
 * User control with no behavior of its own; everything it displays is declared in its paired XAML
 * markup file.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// RoleEditLinkedSizeAllIcon.xaml の相互作用ロジック
/// </summary>
public partial class RoleEditLinkedSizeAllIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// RoleEditLinkedSizeAllIcon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public RoleEditLinkedSizeAllIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
