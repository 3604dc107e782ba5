// Stand-in for the Blend SDK's System.Windows.Interactivity.EventTrigger and TriggerAction: runs its actions
// when the element raises the event named EventName (e.g. Loaded, Closing).
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity;

public abstract class TriggerAction : Freezable
{
    /// <summary>Runs the action; <paramref name="parameter"/> is the event's args.</summary>
    protected internal abstract void Invoke(object parameter);

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

[ContentProperty(nameof(Actions))]
public class EventTrigger : Behavior
{
    private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(Actions), typeof(FreezableCollection<TriggerAction>), typeof(EventTrigger), new PropertyMetadata(null));

    /// <summary>
    /// EventName starts null in this stub, so nothing is hooked until it is set; in the Blend SDK
    /// it defaults to Loaded and is a dependency property, so it can be bound, which this plain
    /// property can't.
    /// </summary>
    private string _eventName;
    private Delegate _handler;

    public EventTrigger() => SetValue(ActionsPropertyKey, new FreezableCollection<TriggerAction>());

    public FreezableCollection<TriggerAction> Actions => (FreezableCollection<TriggerAction>)GetValue(ActionsPropertyKey.DependencyProperty);

    public string EventName
    {
        get => _eventName;
        set
        {
            Unhook();
            _eventName = value;
            Hook();
        }
    }

    protected override void OnAttached() => Hook();

    protected override void OnDetaching() => Unhook();

    private void Hook()
    {
        var eventInfo = _eventName == null ? null : AssociatedObject?.GetType().GetEvent(_eventName);
        if (eventInfo == null) return;
        _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
        eventInfo.AddEventHandler(AssociatedObject, _handler);
    }

    private void Unhook()
    {
        if (_handler == null) return;
        AssociatedObject.GetType().GetEvent(_eventName)!.RemoveEventHandler(AssociatedObject, _handler);
        _handler = null;
    }

    private void OnEvent(object sender, EventArgs e)
    {
        foreach (var action in Actions) action.Invoke(e);
    }
}
