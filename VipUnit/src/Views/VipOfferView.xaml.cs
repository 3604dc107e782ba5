/*
 * Window code-behind with no logic beyond loading its XAML layout on construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// VipOfferView.xaml 的交互逻辑
	/// </summary>
	public partial class VipOfferView : Window
	{
		public VipOfferView()
		{
			InitializeComponent();
		}
	}
}
