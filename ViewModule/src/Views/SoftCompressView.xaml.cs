/*
 * Window that loads its XAML and moves with the mouse when the user presses the left button on it.
 */
using System.Windows;
using System.Windows.Input;

namespace ViewModule.Views
{
    public partial class SoftCompressView : Window
    {
        public SoftCompressView()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }

            base.OnMouseLeftButtonDown(e);
        }
    }
}
