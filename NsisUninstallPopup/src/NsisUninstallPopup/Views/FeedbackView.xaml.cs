/*
 * Code-behind that only loads the feedback window's XAML layout.
 */
using System.Windows;

namespace NsisUninstallPopup.Views;

public partial class FeedbackView : Window
{
	public FeedbackView()
	{
		InitializeComponent();
	}
}
