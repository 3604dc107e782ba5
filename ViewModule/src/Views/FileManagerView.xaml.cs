/*
 * Window that the user drags by pressing the left button on it, and whose text boxes lose their
 * context menu and become focusable as they load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ViewModule.Views
{
    public partial class FileManagerView : Window
    {
        public FileManagerView()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }

            base.OnMouseLeftButtonDown(e);
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Handler for a text box's Loaded event; other senders are ignored.
            if (sender is TextBox tb)
            {
                tb.ContextMenu = null; // 关键：阻止其父元素菜单传递到文本框
                tb.Focusable = true;
            }
        }
    }
}
