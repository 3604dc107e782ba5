/*
 * Code-behind that only loads this image compress control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class ImageCompressView : UserControl
    {
        public ImageCompressView()
        {
            InitializeComponent();
        }
    }
}
