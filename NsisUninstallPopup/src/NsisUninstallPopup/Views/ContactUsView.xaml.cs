/*
 * Code-behind that only loads the contact-us control's XAML layout.
 */
using System.Windows.Controls;

namespace NsisUninstallPopup.Views;

public partial class ContactUsView : UserControl
{
	public ContactUsView()
	{
		InitializeComponent();
	}
}
