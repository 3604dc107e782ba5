/*
 * WPF user control with no logic of its own beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// CouponReceiveView.xaml 的交互逻辑
	/// </summary>
	public partial class CouponReceiveView : UserControl
	{
		public CouponReceiveView()
		{
			InitializeComponent();
		}
	}
}
