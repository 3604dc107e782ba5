/*
 * WPF user control code-behind that only loads its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// AboutUsView.xaml 的交互逻辑
	/// </summary>
	public partial class AboutUsView : UserControl
	{
		public AboutUsView()
		{
			InitializeComponent();
		}
	}
}
