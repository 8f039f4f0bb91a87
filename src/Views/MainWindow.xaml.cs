/*
 * The shell window that App.CreateShell resolves.
 */
using System.Windows;

namespace RoleSettingApp.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
