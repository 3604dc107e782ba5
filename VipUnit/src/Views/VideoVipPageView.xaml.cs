using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{   /// <summary>
    /// VideoVipPageView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoVipPageView : Window
	{
        /// <summary>
        /// vip视频教程
        /// </summary>
        public VideoVipPageView()
		{
			// Builds the XAML layout, and must run before the window is shown.
			InitializeComponent();
			
		}
	}
}
