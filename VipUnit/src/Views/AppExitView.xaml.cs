using System.Windows;

namespace VipUnit.Views
{
	/// <summary>
	/// AppExitView.xaml 的交互逻辑
	/// </summary>
	public partial class AppExitView : Window
	{
		public AppExitView()
		{
			// Loads the window's XAML, so code that uses its elements must come after this.
			InitializeComponent();
		}
	}
}
