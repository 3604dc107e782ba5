// Stand-in for the Blend SDK's System.Windows.Interactivity.InvokeCommandAction: runs Command when its trigger fires.
using System.Windows.Input;

namespace System.Windows.Interactivity;

public class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    /// <summary>When true the command gets the event's args (e.g. CancelEventArgs for Closing) instead of CommandParameter.</summary>
    public bool PassEventArgsToCommand { get; set; }

    protected internal override void Invoke(object parameter)
    {
        var argument = PassEventArgsToCommand ? parameter : CommandParameter;
        if (Command?.CanExecute(argument) == true) Command.Execute(argument);
    }
}
