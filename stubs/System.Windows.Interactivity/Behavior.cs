// Stand-in for the Blend SDK's System.Windows.Interactivity.Behavior / Behavior<T>: code attached to an element
// through Interaction.Behaviors, with OnAttached / OnDetaching.
namespace System.Windows.Interactivity;

public abstract class Behavior : Freezable
{
    public DependencyObject AssociatedObject { get; private set; }

    internal void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        OnAttached();
    }

    internal void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    public new T AssociatedObject => (T)base.AssociatedObject;
}
