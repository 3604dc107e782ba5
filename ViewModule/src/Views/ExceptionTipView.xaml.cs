/*
 * Code-behind that only loads this exception tip control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class ExceptionTipView : UserControl
    {
        public ExceptionTipView()
        {
            InitializeComponent();
        }
    }
}
