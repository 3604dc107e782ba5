using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorlaVex.Utils;
using NsisUninstallPopup.Enums;
using NsisUninstallPopup.Views;
using System.Windows;

namespace NsisUninstallPopup.ViewModels;

internal partial class FeedbackViewModel : ObservableObject
{
    /// <summary>
    /// The reason the user picked; Unknown until one is picked.
    /// </summary>
    [ObservableProperty]
    private FeedbackReason _reason;

    /// <summary>
    /// Text of ProblemTextBox; may stay empty.
    /// </summary>
    [ObservableProperty]
    private string _problem;

    [RelayCommand]
    private void SelectReason(FeedbackReason reason)
    {
        Reason = reason;
    }

    [RelayCommand]
    private void Submit()
    {
        Analyse.SendButtonEvent("nsis_uninstall_feedback", Reason.ToString());
        if (!string.IsNullOrWhiteSpace(Problem))
            Analyse.SendButtonEvent("nsis_uninstall_feedback_problem", Problem);

        // Hands over the main window as RetainViewModel.NavigateTo does.
        var oldWindow = Application.Current.MainWindow;
        var uninstallView = new UninstallView();
        Application.Current.MainWindow = uninstallView;
        uninstallView.Show();
        oldWindow?.Close();
    }
}
