/*
 * Code-behind that only loads this download control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class DownloadIdPhotoView : UserControl
    {
        public DownloadIdPhotoView()
        {
            InitializeComponent();
        }
    }
}
