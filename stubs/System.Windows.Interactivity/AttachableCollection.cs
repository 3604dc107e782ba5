// Stand-in for the Blend SDK's System.Windows.Interactivity (BehaviorCollection / TriggerCollection): the collection
// that Interaction.Behaviors and Interaction.Triggers hold. Being a FreezableCollection set on the element, its
// items see the element's DataContext in their bindings. EventTrigger is a Behavior too.
using System.Collections.Specialized;

namespace System.Windows.Interactivity;

public sealed class AttachableCollection : FreezableCollection<Behavior>
{
    private DependencyObject _owner;

    public AttachableCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;

    internal void Attach(DependencyObject owner)
    {
        _owner = owner;
        foreach (var item in this) item.Attach(owner);
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_owner == null) return;
        foreach (var item in e.OldItems?.Cast<Behavior>() ?? []) item.Detach();
        foreach (var item in e.NewItems?.Cast<Behavior>() ?? []) item.Attach(_owner);
    }

    protected override Freezable CreateInstanceCore() => new AttachableCollection();
}
