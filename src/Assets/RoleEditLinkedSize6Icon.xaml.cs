/*
 * User control with no behavior of its own; everything it displays is declared in its paired XAML
 * markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// RoleEditLinkedSize6Icon.xaml の相互作用ロジック
/// </summary>
public partial class RoleEditLinkedSize6Icon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// RoleEditLinkedSize6Icon コントロールクラスのインスタンスを初期化します。
    /// </summary>
    public RoleEditLinkedSize6Icon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
