using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Prism.Mvvm;

namespace ViewModule.ViewModels;

/// <summary>
/// The first-run guide; its view closes it when the guide GIF has played.
/// </summary>
public partial class UserGuideViewModel : BindableBase, IDialogResultable<bool>
{
    public bool Result { get; set; }

    public Action CloseAction { get; set; }

    [RelayCommand]
    private void Close() => CloseAction?.Invoke();
}
