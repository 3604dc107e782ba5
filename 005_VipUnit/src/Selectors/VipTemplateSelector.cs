using System.Windows;
using System.Windows.Controls;
using VipUnit.Models;

namespace VipUnit.Selectors;

public class VipTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// 终身可用模板，即推荐的模板
    /// </summary>
    public DataTemplate LifetimeTemplate { get; set; }

    /// <summary>
    /// 普通的数据模板
    /// </summary>
    public DataTemplate NormalTemplate { get; set; }

    /// <inheritdoc />
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // A non-GoodItem item, a null GoodsInfo, or a Recommended that is null or false all fall
        // back to NormalTemplate.
        if (item is GoodItem gi && gi.GoodsInfo?.Recommended is true)
        {
            return LifetimeTemplate;
        }
        return NormalTemplate;
    }
}
