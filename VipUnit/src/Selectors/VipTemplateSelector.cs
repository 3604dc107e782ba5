using System.Windows;
using System.Windows.Controls;
using Torlavex.Models.App;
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
        // A recommended GoodsInfo (the plan lists) or GoodItem (the video page) gets LifetimeTemplate;
        // anything else, a null GoodsInfo or a Recommended that is false falls back to NormalTemplate.
        if (item is GoodsInfo { Recommended: true } or GoodItem { GoodsInfo.Recommended: true })
        {
            return LifetimeTemplate;
        }
        return NormalTemplate;
    }
}
