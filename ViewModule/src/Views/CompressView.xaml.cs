/*
 * Code-behind that only loads this compress control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class CompressView : UserControl
    {
        public CompressView()
        {
            InitializeComponent();
        }
    }
}
