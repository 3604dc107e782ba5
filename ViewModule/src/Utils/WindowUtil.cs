using System.Windows;

namespace ViewModule.Utils;

public static class WindowUtil
{
    /// <summary>
    /// Whether any open window of type T matches the predicate; false without an Application.
    /// </summary>
    public static bool IsOpenWindow<T>(Func<T, bool> predicate) where T : Window
    {
        return Application.Current?.Windows.OfType<T>().Any(predicate) == true;
    }
}
