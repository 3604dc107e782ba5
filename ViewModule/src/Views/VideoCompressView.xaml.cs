/*
 * Code-behind for the video compress view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ViewModule.Views;

public partial class VideoCompressView
{
    public VideoCompressView()
    {
        InitializeComponent();
    }
}
