/*
 * Backs the notification window, taking the file to show from the first launch argument once the
 * window loads. Its commands open that file with WinUnzip.exe from the program's folder, reveal it
 * in Explorer, or close while saving the user's choices. OpenFile and Close each send a ZipNotify
 * analytics event carrying the file's extension. Opening the file, closing, and a missing file in
 * OpenFolder all shut the application down.
 */
using Common.Const;
using Common.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Torlavex.Analysis;
using Torlavex.Analysis.Models;
using TorlaVex.Stores;
using System;
using System.Linq;
using System.Windows;

namespace ZipAnomalyDetection.ViewModel
{
    public partial class MainWindowVm : ObservableObject
    {
        private string filePath;
        private string content;
        private bool isSelectDefault = true;
        private bool isNotify;
        public static MainWindowVm Instance => instance.Value;
        private static readonly Lazy<MainWindowVm> instance = new Lazy<MainWindowVm>(() => new MainWindowVm());

        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public string Content
        {
            get => content;
            set => SetProperty(ref content, value);
        }

        public bool IsSelectDefault
        {
            get => isSelectDefault;
            set => SetProperty(ref isSelectDefault, value);
        }

        public bool IsNotify
        {
            get => isNotify;
            set => SetProperty(ref isNotify, value);
        }

        /// <summary>
        /// Args must already be set, as Program does before App.Run; a null Args would throw here.
        /// </summary>
        [RelayCommand]
        private void Loaded()
        {
            if (ApplicationInfo.Instance.Args.Length > 0)
            {
                // Content shows only the name, so "C:\a\b.zip" displays "b.zip" while FilePath
                // keeps the full path.
                Content = System.IO.Path.GetFileName(ApplicationInfo.Instance.Args[0]);
                FilePath = ApplicationInfo.Instance.Args[0];
            }
        }
        [RelayCommand]
        private void OpenFile()
        {
            try
            {
                // If the file or the tool is missing, nothing happens and the window stays open
                // without a message.
                if (System.IO.File.Exists(FilePath))
                {
                    ReportCustomEvent("OpenFile", System.IO.Path.GetExtension(FilePath));
                    // The tool is looked up beside this executable, not in the current directory.
                    var path=System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinUnzip.exe");
                    if(System.IO.File.Exists(path))
                    {
                        var arguments=new ContextMenuCommandData
                        {
                            Command = "file_monitorOpen",
                            Arguments=new string[]{FilePath}
                        };
                        var p=new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName=path,
                            Arguments="\"" + JsonConvert.SerializeObject(arguments).Replace("\"","\\\"") + "\""
                        };
                        System.Diagnostics.Process.Start(p);
                        // Shutdown runs only after Start returns; if Start throws, the catch below
                        // keeps the window open.
                        Application.Current.Shutdown();
                    }
                }
            }
            catch (Exception e)
            {
                // The window stays open, and says why the tool did not start.
                MessageBox.Show("文件打开失败：" + e.Message);
            }
        }

        [RelayCommand]
        private void OpenFolder()
        {
            if (System.IO.File.Exists(FilePath))
            {
                // The path is quoted so spaces survive, and the window stays open afterwards.
                System.Diagnostics.Process.Start("Explorer", "/select,\"" + FilePath + "\"");
            }
            else
            {
                MessageBox.Show("文件被移动或不存在");
                Application.Current.Shutdown();
            }
        }
        [RelayCommand]
        public void Close()
        {
            // The event goes out before the settings are written.
            ReportCustomEvent("Close", System.IO.Path.GetExtension(FilePath));
            if (IsSelectDefault)
            {
                // This happens only when the default-app box is ticked; the factory supplies
                // association with Format.ExtDefaultAppSuggest, and the returned value is not
                // used.
                LocalStore.Instance.GetOrCreate("Setting", () => new AppSettingInfo { IsAssociated = true, AssociatedFileFormat = Format.ExtDefaultAppSuggest.ToList() });
            }

            LocalStore.Instance.Set("IsNeverShowZipNotify", IsNotify);
            // Ticking the box stores a time three days ahead, so closing at 10:00 stores 10:00
            // three days later; otherwise DateTime.MinValue is stored.
            LocalStore.Instance.Set("NeverShowZipNotifyTime", IsNotify ? DateTime.Now.AddDays(3) : DateTime.MinValue);


            Application.Current.Shutdown();
        }

        /// <summary>
        /// Sends one ZipNotify event, for example ActionType "Close" with FileType ".zip"; a file
        /// with no extension gives an empty FileType.
        /// </summary>
        public static void ReportCustomEvent(string actionType,string fileType)
        {
            AnalysisManager.Instance.SendEvent(new CustomEventData { EventName = "ZipNotify", Params = new CustomEventParams { ["ActionType"] = actionType ,["FileType"] = fileType} });
        }
    }
}
