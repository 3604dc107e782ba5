/*
 * Code-behind that only loads this home page control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class ColorfulHomePageView : UserControl
    {
        public ColorfulHomePageView()
        {
            InitializeComponent();
        }
    }
}
