/*
 * Code-behind that only loads the retention window's XAML layout.
 */
using System.Windows;

namespace NsisUninstallPopup.Views;

public partial class RetainView : Window
{
	public RetainView()
	{
		InitializeComponent();
	}
}
