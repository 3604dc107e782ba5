/*
 * Code-behind for the version update view; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ViewModule.Views;

public partial class VersionUpdateView
{
    public VersionUpdateView()
    {
        InitializeComponent();
    }
}
