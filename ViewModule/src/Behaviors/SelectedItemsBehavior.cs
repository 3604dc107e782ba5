/*
 * Mirrors a ListView's selection into a bindable ObservableCollection<FileModel> that binds
 * two-way by default. On each SelectionChanged a new collection is built from the current
 * selection and assigned. The bound source therefore receives a new instance each time rather than
 * changes in place.
 */
using TorlaVexZip.FileExplorer.Model;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;

namespace ViewModule.Behaviors;

public class SelectedItemsBehavior : Behavior<ListView>
{
    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<FileModel>),
            typeof(SelectedItemsBehavior),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public ObservableCollection<FileModel> SelectedItems
    {
        get => (ObservableCollection<FileModel>)GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.SelectionChanged -= OnSelectionChanged;
        base.OnDetaching();
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Every selected item must be a FileModel, or Cast throws while the collection is being
        // filled; a value assigned from the binding side does not change the ListView's selection.
        SelectedItems = new ObservableCollection<FileModel>(AssociatedObject.SelectedItems.Cast<FileModel>());
    }
}
