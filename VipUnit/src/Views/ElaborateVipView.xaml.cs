/*
 * WPF window code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;

namespace VipUnit.Views
{
	/// <summary>
	/// ElaborateVipView.xaml 的交互逻辑
	/// </summary>
	public partial class ElaborateVipView : Window
	{
		public ElaborateVipView()
		{
			InitializeComponent();

		}
	}
}
