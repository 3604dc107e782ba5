/*
 * Main WPF window; its constructor builds the controls declared in the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZipAnomalyDetection
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
