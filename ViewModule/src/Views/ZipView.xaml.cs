/*
 * Code-behind for the zip view; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ViewModule.Models;

namespace ViewModule.Views;

public partial class ZipView
{
    public ZipView()
    {
        InitializeComponent();
    }
}
