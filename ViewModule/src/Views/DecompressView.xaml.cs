/*
 * Code-behind that only loads this decompress control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ViewModule.Views
{
    public partial class DecompressView : UserControl
    {
        public DecompressView()
        {
            InitializeComponent();
        }
    }
}
