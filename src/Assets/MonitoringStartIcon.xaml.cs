/*
 * User control with no behavior of its own; everything it displays is declared in its XAML. Unlike
 * its neighbors, it uses a block-scoped namespace.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets
{
    /// <summary>
    /// MonitoringStartIcon.xaml の相互作用ロジック
    /// </summary>
    public partial class MonitoringStartIcon : UserControl
    {
        #region コンストラクタ
        /// <summary>
        /// MonitoringStartIcon コントロールクラスのインスタンスを初期化します。
        /// </summary>
        public MonitoringStartIcon()
        {
            // Builds the element tree from the XAML; without this call the control would render
            // empty.
            InitializeComponent();

            return;
        }
        #endregion
    }
}
