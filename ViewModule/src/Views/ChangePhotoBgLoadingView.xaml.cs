/*
 * Code-behind that only loads this loading control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class ChangePhotoBgLoadingView : UserControl
    {
        public ChangePhotoBgLoadingView()
        {
            InitializeComponent();
        }
    }
}
