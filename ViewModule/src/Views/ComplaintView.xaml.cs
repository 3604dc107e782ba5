/*
 * Code-behind that only loads this complaint control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class ComplaintView : UserControl
    {
        public ComplaintView()
        {
            InitializeComponent();
        }
    }
}
