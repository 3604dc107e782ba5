/*
 * Code-behind that only loads this settings control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class AppSettingView : UserControl
    {
        public AppSettingView()
        {
            InitializeComponent();
        }
    }
}
