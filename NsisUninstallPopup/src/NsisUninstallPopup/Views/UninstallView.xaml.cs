/*
 * Code-behind that only loads the uninstall window's XAML layout.
 */
using System.Windows;

namespace NsisUninstallPopup.Views;

public partial class UninstallView : Window
{
	public UninstallView()
	{
		InitializeComponent();
	}
}
