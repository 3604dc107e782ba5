/*
 * Picks a preview template for a file path, based on whether the file is an image or a text file.
 */
using System.Windows;
using System.Windows.Controls;
using ViewModule.Help;

namespace ViewModule.Selector;

public class PreviewTemplateSelector : DataTemplateSelector
{
    public DataTemplate ImageTemplate { get; set; }
    public DataTemplate TextTemplate { get; set; }
    public DataTemplate DefaultTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Non-string items and paths that are neither image nor text get DefaultTemplate. The
        // image check runs before the text check.
        if (item is string path)
        {
            if (string.IsNullOrEmpty(path)) return DefaultTemplate;

            if (FileTypeHelper.IsImageFile(path)) return ImageTemplate;

            if (FileTypeHelper.IsTextFile(path)) return TextTemplate;
        }

        return DefaultTemplate;
    }
}
