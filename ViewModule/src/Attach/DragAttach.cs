/*
 * Lets a window accept dropped files and hand them to marked descendants through their ICommand.
 * Setting IsDragEnable to true on a Window creates a FileDrag for it. On Loaded the FileDrag is
 * attached to the window's HwndSource, the device scale is read and DragAction is subscribed; on
 * Unloaded all of this is undone. Each drop converts the point into window units and walks the
 * visual tree for elements with a local IsDragElement of true. Each such element whose bounds hold
 * the point gets the dropped paths through its DragCommand, optionally filtered by extension
 * through ValidateFormat and SupportFormat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Input;
using ViewModule.Structures;
using System.Windows.Interop;

namespace ViewModule.Attach;

/// <summary>
/// Routes files dropped on a window to the descendants marked IsDragElement that lie under the drop
/// point. Each window with IsDragEnable gets its own FileDrag and scale.
/// </summary>
public static class DragAttach
{
    /// <summary>
    /// Acts only on a Window, and should be set before the window loads, because the hook is
    /// installed from the Loaded event.
    /// </summary>
    public static readonly DependencyProperty IsDragEnableProperty =
        DependencyProperty.RegisterAttached("IsDragEnable", typeof(bool), typeof(DragAttach),
            new PropertyMetadata(false, DragChangedCallback));


    public static readonly DependencyProperty IsDragElementProperty =
        DependencyProperty.RegisterAttached("IsDragElement", typeof(bool), typeof(DragAttach),
            new PropertyMetadata(false));

    public static readonly DependencyProperty DragCommandProperty =
        DependencyProperty.RegisterAttached("DragCommand", typeof(ICommand), typeof(DragAttach),
            new PropertyMetadata(null));

    /// <summary>
    /// Entries are compared with Path.GetExtension lowercased, so they need the leading dot and
    /// lower case; for example "Report.ZIP" yields ".zip", which matches only an entry written
    /// ".zip".
    /// </summary>
    public static readonly DependencyProperty SupportFormatProperty =
        DependencyProperty.RegisterAttached("SupportFormat", typeof(string[]), typeof(DragAttach),
            new PropertyMetadata(null));

    /// <summary>
    /// When true, an element whose SupportFormat is null or empty, or that matches no dropped file,
    /// is skipped; when false, every element that is hit gets the command.
    /// </summary>
    public static readonly DependencyProperty ValidateFormatProperty =
        DependencyProperty.RegisterAttached("ValidateFormat", typeof(bool), typeof(DragAttach),
            new PropertyMetadata(false));

    public static void SetIsDragEnable(DependencyObject element, bool value)
    {
        element.SetValue(IsDragEnableProperty, value);
    }

    public static bool GetIsDragEnable(DependencyObject element)
    {
        return (bool)element.GetValue(IsDragEnableProperty);
    }

    public static void SetIsDragElement(DependencyObject element, bool value)
    {
        element.SetValue(IsDragElementProperty, value);
    }

    public static bool GetIsDragElement(DependencyObject element)
    {
        return (bool)element.GetValue(IsDragElementProperty);
    }

    public static void SetDragCommand(DependencyObject element, ICommand value)
    {
        element.SetValue(DragCommandProperty, value);
    }

    public static ICommand GetDragCommand(DependencyObject element)
    {
        return (ICommand)element.GetValue(DragCommandProperty);
    }

    public static void SetSupportFormat(DependencyObject element, string[] value)
    {
        element.SetValue(SupportFormatProperty, value);
    }

    public static void SetValidateFormat(DependencyObject element, bool value)
    {
        element.SetValue(ValidateFormatProperty, value);
    }

    /// <summary>
    /// 当拖拽元素是否验证格式格式
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static bool GetValidateFormat(DependencyObject element)
    {
        return (bool)element.GetValue(ValidateFormatProperty);
    }

    /// <summary>
    /// 支持的格式
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static string[] GetSupportFormat(DependencyObject element)
    {
        return (string[])element.GetValue(SupportFormatProperty);
    }

    /// <summary>
    /// Non-Window targets are ignored. The FileDrag and scale created here are captured by the
    /// local functions below, so each window keeps its own pair for as long as those handlers live.
    /// </summary>
    private static void DragChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not bool isDragEnable || d is not Window window) return;


        var fileDrag = new FileDrag();
        double scale = 0;

        if (isDragEnable)
        {
            window.Loaded += OnLoaded;

            window.Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs ex)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            fileDrag.HWndSource = HwndSource.FromHwnd(windowHandle);
            // M22 is the device-to-DIP factor, for example 1.5 at 150% display scaling; it scales
            // both coordinates of each drop point.
            scale = fileDrag.HWndSource.CompositionTarget.TransformToDevice.M22;
            fileDrag.AddHook();
            // Removing before adding keeps a single DragAction subscription if Loaded fires again.
            fileDrag.DragAction -= DragActionOn;
            fileDrag.DragAction += DragActionOn;
        }

        void OnUnloaded(object sender, RoutedEventArgs arg)
        {
            fileDrag.RemoveHook();
            // With OnLoaded removed, a later Loaded of the same window does not install the hook
            // again.
            window.Loaded -= OnLoaded;
            fileDrag.DragAction -= DragActionOn;
        }

        void DragActionOn(string[] files, System.Drawing.Point point)
        {
            // The point is divided by scale to compare it with element bounds in window units; for
            // example (300,150) at scale 1.5 becomes (200,100).
            var dropPoint = new System.Windows.Point(point.X / scale, point.Y / scale);
            // The tree is searched on every drop, so later-added elements are found. Only a local
            // value marks an element, and only a local true counts.
            var elements = FindElementsWithAttachedProperty(window, IsDragElementProperty);

            // Elements come parent before child, so when marked elements nest and both hold the
            // point, each runs its command, the outer one first.
            foreach (var element in elements ?? Array.Empty<DependencyObject>())
            {
                if (!HitElement(element, dropPoint)) continue;

                var validateFormat = GetValidateFormat(element);

                if (validateFormat)
                {
                    var formats = GetSupportFormat(element);
                    if (formats == null || !formats.Any()) continue;

                    // Each path's extension is lowercased before lookup; a null files array also
                    // causes the element to be skipped.
                    var matchingFiles = files?.Where(p => formats.Contains(Path.GetExtension(p).ToLower()))
                        .ToArray();
                    if (matchingFiles == null || !matchingFiles.Any()) continue;
                    
                    var cmd = GetDragCommand(element);
                    if (cmd.CanExecute(files)) cmd.Execute(files);
                }
                else
                {
                    var cmd = GetDragCommand(element);
                    if (cmd.CanExecute(files)) cmd.Execute(files);
                }
            }
        }

        // Bounds come from the element's top-left corner in window coordinates plus ActualWidth
        // and ActualHeight. For example, an element at (10,20) sized 100 by 50 covers x 10–110 and
        // y 20–70, so (60,40) hits. Anything that isn't a FrameworkElement never hits.
        bool HitElement(DependencyObject obj, System.Windows.Point point)
        {
            if (obj is not FrameworkElement element) return false;

            var pos = element.TransformToAncestor(window)
                .Transform(new System.Windows.Point(0d, 0));
            var rect = new Rect(pos.X, pos.Y, element.ActualWidth, element.ActualHeight);
            return rect.Contains(point);
        }
    }
    
    /// <summary>
    /// Depth-first walk of the visual tree in pre-order, yielding lazily; a node that is not a
    /// Visual ends its branch, so its children are never visited.
    /// </summary>
    private static IEnumerable<DependencyObject?>? FindElementsWithAttachedProperty(
        DependencyObject? root, DependencyProperty property)
    {
        

        if (root == null) yield break;
        if(root is not Visual) yield break;
        if (IsAttachedPropertySet(root, property))
        {
            yield return root;
        }


        var childrenCount = VisualTreeHelper.GetChildrenCount(root);

        for (var i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(root, i);
            foreach (var match in FindElementsWithAttachedProperty(child, property))
            {
                yield return match;
            }
        }
    }

    private static bool IsAttachedPropertySet(DependencyObject? element, DependencyProperty property)
    {
        // True only for a local value of true; a local false leaves the element out.
        return element.ReadLocalValue(property) is true;
    }
}
