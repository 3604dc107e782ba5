/*
 * Defines the WPF application object, initialized from its XAML markup on construction.
 */
using System.Windows;

namespace ZipAnomalyDetection
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }

}
