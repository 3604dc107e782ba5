// Stand-in for HandyControl's HandyControl.Tools.Extension.IDialogResultable<T>: the view model of a dialog
// hands back Result and is given CloseAction, which closes the dialog.
namespace HandyControl.Tools.Extension;

public interface IDialogResultable<T>
{
    T Result { get; set; }

    Action CloseAction { get; set; }
}
