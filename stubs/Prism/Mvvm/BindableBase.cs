// Stand-in for Prism's Prism.Mvvm.BindableBase (Prism.Core): property-change notification for view models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Stores the value and raises PropertyChanged, only when it differs from the stored one.</summary>
    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        return true;
    }
}
