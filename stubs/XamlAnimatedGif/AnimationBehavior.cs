// Stand-in for XamlAnimatedGif's AnimationBehavior: the attached property SourceUri plays a GIF once in an Image,
// frame by frame with the delays WPF's GIF decoder reads, then raises the attached routed event AnimationCompleted.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace XamlAnimatedGif;

/// <summary>
/// Only the attached property SourceUri is offered here, only on an Image, and each GIF plays once
/// and stops on its last frame; the XamlAnimatedGif library also has SourceStream, RepeatBehavior
/// and AutoStart.
/// </summary>
public delegate void AnimationCompletedEventHandler(DependencyObject d, AnimationCompletedEventArgs e);

public class AnimationCompletedEventArgs(object source) : RoutedEventArgs(AnimationBehavior.AnimationCompletedEvent, source)
{
    protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget) =>
        ((AnimationCompletedEventHandler)genericHandler)((DependencyObject)genericTarget, this);
}

public static class AnimationBehavior
{
    public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(
        "SourceUri", typeof(Uri), typeof(AnimationBehavior), new PropertyMetadata(null, OnSourceUriChanged));

    public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent(
        "AnimationCompleted", RoutingStrategy.Bubble, typeof(AnimationCompletedEventHandler), typeof(AnimationBehavior));

    public static Uri GetSourceUri(DependencyObject obj) => (Uri)obj.GetValue(SourceUriProperty);

    public static void SetSourceUri(DependencyObject obj, Uri value) => obj.SetValue(SourceUriProperty, value);

    public static void AddAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) =>
        (d as UIElement)?.AddHandler(AnimationCompletedEvent, handler);

    public static void RemoveAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) =>
        (d as UIElement)?.RemoveHandler(AnimationCompletedEvent, handler);

    private static void OnSourceUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Image image) return;
        // Started once loaded, when a relative URI can be resolved against the XAML that set it.
        if (image.IsLoaded) Play(image);
        else image.Loaded += OnLoaded;
    }

    private static void OnLoaded(object sender, RoutedEventArgs e)
    {
        var image = (Image)sender;
        image.Loaded -= OnLoaded;
        Play(image);
    }

    private static void Play(Image image)
    {
        var uri = GetSourceUri(image);
        if (uri == null)
        {
            image.BeginAnimation(Image.SourceProperty, null);
            return;
        }
        if (!uri.IsAbsoluteUri) uri = new Uri(BaseUriHelper.GetBaseUri(image), uri);

        var decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
        var width = (int)Query(decoder.Metadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
        var height = (int)Query(decoder.Metadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
        var animation = new ObjectAnimationUsingKeyFrames { FillBehavior = FillBehavior.HoldEnd };
        var screen = new Rect(0, 0, width, height);
        BitmapSource canvas = null;
        var time = TimeSpan.Zero;
        foreach (var frame in decoder.Frames)
        {
            var metadata = frame.Metadata as BitmapMetadata;
            var area = new Rect(Query(metadata, "/imgdesc/Left", 0), Query(metadata, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
            // The frame drawn over what the earlier frames left.
            var composed = Render(width, height, dc =>
            {
                if (canvas != null) dc.DrawImage(canvas, screen);
                dc.DrawImage(frame, area);
            });
            animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));
            // Delay in hundredths of a second; none is taken as a tenth of a second, as browsers do.
            var delay = Query(metadata, "/grctlext/Delay", 0);
            time += TimeSpan.FromMilliseconds(delay > 1 ? delay * 10 : 100);
            // Disposal 2 clears the frame's area for the next frame, 3 restores what was there before it.
            canvas = Query(metadata, "/grctlext/Disposal", 0) switch
            {
                2 => Render(width, height, dc =>
                {
                    dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(screen), new RectangleGeometry(area)));
                    dc.DrawImage(composed, screen);
                    dc.Pop();
                }),
                3 => canvas,
                _ => composed
            };
        }
        animation.Duration = time;
        animation.Completed += (_, _) => image.RaiseEvent(new AnimationCompletedEventArgs(image));
        image.BeginAnimation(Image.SourceProperty, animation);
    }

    private static BitmapSource Render(int width, int height, Action<DrawingContext> draw)
    {
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen()) draw(dc);
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
    }

    private static int Query(BitmapMetadata metadata, string query, int fallback)
    {
        try
        {
            return metadata?.GetQuery(query) is { } value ? Convert.ToInt32(value) : fallback;
        }
        catch (NotSupportedException)
        {
            return fallback;
        }
    }
}
