/*
 * User control code-behind; all behaviour and layout come from its XAML, which the constructor
 * loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace VipUnit.Views
{
	/// <summary>
	/// NewUserDiscountDialogView.xaml 的交互逻辑
	/// </summary>
	public partial class NewUserDiscountDialogView : UserControl
	{
		public NewUserDiscountDialogView()
		{
			InitializeComponent();
		}
	}
}
