/*
 * Wraps an associated file with a selection flag whose changes raise property-changed
 * notifications for binding.
 */
using Prism.Mvvm;

namespace ViewModule.Models;

public class AssociateFileViewModel : BindableBase
{
    public AssociateFile? AssociateFile { get; set; }

    private bool _isSelected;


    public bool IsSelected
    {
        get { return _isSelected; }
        set { SetProperty(ref _isSelected, value); }
    }
}
