/*
 * Code-behind that only loads this previewer control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class FilePreviewerView : UserControl
    {
        public FilePreviewerView()
        {
            InitializeComponent();
        }
    }
}
