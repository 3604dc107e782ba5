/*
 * Picks RecommendedTemplate only for a GoodItem whose GoodsInfo is marked Recommended, and
 * DefaultTemplate for anything else, including a null GoodsInfo.
 */
using System.Windows;
using System.Windows.Controls;
using VipUnit.Models;

namespace VipUnit.Selectors;

public class VideoVipTemplateSelector : DataTemplateSelector
{
    public DataTemplate RecommendedTemplate { get; set; }

    public DataTemplate DefaultTemplate { get; set; }

    /// <inheritdoc />
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is GoodItem gi && gi.GoodsInfo?.Recommended is true)
        {
            return RecommendedTemplate;
        }
        return DefaultTemplate;
    }
}
