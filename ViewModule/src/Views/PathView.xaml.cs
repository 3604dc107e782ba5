/*
 * Code-behind that only loads this path control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class PathView : UserControl
    {
        public PathView()
        {
            InitializeComponent();
        }
    }
}
