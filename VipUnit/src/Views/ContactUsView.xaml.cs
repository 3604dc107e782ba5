/*
 * User control code-behind; its constructor just builds the element tree declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// ContactUsView.xaml 的交互逻辑
	/// </summary>
	public partial class ContactUsView : UserControl
	{
		public ContactUsView()
		{
			InitializeComponent();
		}
	}
}
