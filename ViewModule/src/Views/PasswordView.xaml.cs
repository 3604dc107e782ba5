/*
 * Code-behind that only loads this password control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class PasswordView : UserControl
    {
        public PasswordView()
        {
            InitializeComponent();
        }
    }
}
