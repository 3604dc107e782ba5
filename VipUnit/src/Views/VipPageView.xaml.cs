using System.Windows;

namespace VipUnit.Views
{
	/// <summary>
	/// Interaction logic for VipPageView.xaml
	/// </summary>
	public partial class VipPageView : Window
	{
		public VipPageView()
		{
			InitializeComponent();
		}

		private void Closed_Click(object sender, RoutedEventArgs e)
		{
			// Close raises the Closing event, and a handler there can cancel it.
			this.Close();
		}
	}
}
