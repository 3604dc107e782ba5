/*
 * Code-behind that only loads this photo compress control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class IdPhotoCompressView : UserControl
    {
        public IdPhotoCompressView()
        {
            InitializeComponent();
        }
    }
}
