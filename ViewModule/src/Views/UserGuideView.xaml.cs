/*
 * Code-behind for the user guide view. When the animation completes, it runs the close command of
 * the bound UserGuideViewModel and does nothing if the data context is another type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TorlaVex.Extensions;
using ViewModule.ViewModels;
using XamlAnimatedGif;

namespace ViewModule.Views;

public partial class UserGuideView
{
    public UserGuideView()
    {
        InitializeComponent();
    }

    private void AnimationCompleted(DependencyObject d, AnimationCompletedEventArgs e)
    {
        if (DataContext is not UserGuideViewModel viewModel) return;
        viewModel.CloseCommand.Execute(null);
    }
}
