using System.Windows;

namespace VipUnit.Views
{
	/// <summary>
	/// RetainView.xaml 的交互逻辑
	/// </summary>
	public partial class RetainView : Window
	{
		public RetainView()
		{
			// Builds the window's XAML tree; without this call the window stays empty.
			InitializeComponent();
		}
	}
}
