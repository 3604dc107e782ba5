/*
 * Turns a bound ObservableCollection<FileModel> into a selection summary. Any other value, or an
 * empty collection, gives null. A selection of only folders shows just the folder count. Otherwise
 * a localized count text is followed by the summed size, first in readable units and then in
 * bytes.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using TorlaVexZip.FileExplorer.Model;
using Languages;

namespace ViewModule.Converters;

public class FileTotalSizeConvert : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var cols = value as ObservableCollection<FileModel>;
        if (cols != null && cols.Count > 0)
        {
            var fileCount = cols.Count(x => !x.IsDirectory);
            var folderCount = cols.Count(x => x.IsDirectory);

            if (folderCount > 0 && fileCount == 0)
            {
                return string.Format(Language.Instance.GetResourceValue("TextSelectedFolders") ?? string.Empty,
                    folderCount);
            }

            // Sums Size over every item, folders included.
            var total = cols.Sum(item => item.Size);

            var index = 0;
            double result = total;
            // Divides by 1024 while the value is at least 1024 and the unit is below GB; for
            // example 1,572,864 bytes gives 1.5 MB, and 5 TB stays at 5120 GB.
            while (result >= 1024 && index < Units.Length - 1)
            {
                result /= 1024;
                index++;
            }

            var text = string.Empty;
            if (folderCount * fileCount > 0)
            {
                text = string.Format(
                    Language.Instance.GetResourceValue("TextSelectedFilesAndFolders") ?? string.Empty, folderCount,
                    fileCount);
            }
            else if (fileCount > 0)
            {
                text = string.Format(Language.Instance.GetResourceValue("TextSelectedFiles") ?? string.Empty,
                    fileCount);
            }

            // A missing resource key leaves the text empty; "0.#" keeps at most one decimal, so
            // 2048 bytes reads "2 KB / 2048".
            return $"{text} ({result:0.#} {Units[index]} / {total}{Language.Instance.GetResourceValue("Byte")})";
        }

        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }

    private static readonly string[] Units = { "B", "KB", "MB", "GB" };
}
