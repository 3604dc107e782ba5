/*
 * Attached Command property for DataGridRow: a double-click on the row passes the row's
 * DataContext to the command and runs it if CanExecute allows. The change callback removes the
 * handler for an old value and adds it for a new one, so switching commands keeps one subscription
 * and setting null removes it. On any other element type the value is stored but never used.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace ViewModule.Attach;

public static class DataGridRowDoubleClickCommand
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(DataGridRowDoubleClickCommand),
            new PropertyMetadata(null, OnCommandChanged));

    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGridRow element)
        {
            if (e.OldValue != null) element.MouseDoubleClick -= ElementOnMouseDoubleClick;

            if (e.NewValue != null) element.MouseDoubleClick += ElementOnMouseDoubleClick;
        }
    }

    private static void ElementOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The command is read again at click time, so the current value is used and a null value
        // does nothing.
        if (sender is FrameworkElement element && GetCommand(element) is { } command)
            if (command.CanExecute(element.DataContext))
                command.Execute(element.DataContext);
    }

    public static void SetCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(CommandProperty, value);
    }

    public static ICommand GetCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(CommandProperty);
    }
}
