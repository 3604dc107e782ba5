// Stand-in for the Blend SDK's System.Windows.Interactivity.Interaction: the attached collections
// Interaction.Behaviors and Interaction.Triggers, used in XAML property-element syntax.
namespace System.Windows.Interactivity;

public static class Interaction
{
    // Registered under other names, so XAML goes through GetBehaviors/GetTriggers, which create the collection.
    private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "ShadowBehaviors", typeof(AttachableCollection), typeof(Interaction));

    private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
        "ShadowTriggers", typeof(AttachableCollection), typeof(Interaction));

    public static AttachableCollection GetBehaviors(DependencyObject obj) => Get(obj, BehaviorsProperty);

    public static AttachableCollection GetTriggers(DependencyObject obj) => Get(obj, TriggersProperty);

    private static AttachableCollection Get(DependencyObject obj, DependencyProperty property)
    {
        if (obj.GetValue(property) is AttachableCollection collection) return collection;
        collection = new AttachableCollection();
        obj.SetValue(property, collection);
        collection.Attach(obj);
        return collection;
    }
}
