/*
 * Checks that loading ZipAnomalyDetection's main window takes the first argument as the file and
 * shows its name and full path.
 */
using ZipAnomalyDetection;
using ZipAnomalyDetection.ViewModel;

public class NoticeTests
{
    [Fact]
    public void Loaded_ShowsTheFirstArgumentsFileName()
    {
        var path = Path.Combine(Path.GetTempPath(), "notice", "photos 2024.7z");
        ApplicationInfo.Instance.Args = [path, "--ignored"];

        MainWindowVm.Instance.LoadedCommand.Execute(null);

        Assert.Equal("photos 2024.7z", MainWindowVm.Instance.Content);
        Assert.Equal(path, MainWindowVm.Instance.FilePath);
    }
}
