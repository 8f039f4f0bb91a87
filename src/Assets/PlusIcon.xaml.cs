/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// PlusIcon.xaml の相互作用ロジック
/// </summary>
public partial class PlusIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// PlusIcon コントロールクラスのインスタンスを
    /// 初期化します。
    /// </summary>
    public PlusIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
