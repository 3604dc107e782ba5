/*
 * WPF user control whose constructor only builds the element tree from its XAML.
 */
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// UserCenterView.xaml 的交互逻辑
	/// </summary>
	public partial class UserCenterView : UserControl
	{
		public UserCenterView()
		{
			InitializeComponent();
		}

	}
}
