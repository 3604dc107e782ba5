/*
 * Code-behind that only loads this home page window's XAML via InitializeComponent.
 */
using System.Windows;

namespace ViewModule.Views
{
    public partial class HomePageView : Window
    {
        public HomePageView()
        {
            InitializeComponent();
        }
    }
}
