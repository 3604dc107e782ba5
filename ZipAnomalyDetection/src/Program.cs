/*
 * Starts the program through a single-instance wrapper, and only when launched with arguments does
 * its startup handler set up analytics, store the arguments, apply the language and run App. With
 * no arguments the handler does nothing and the process ends. StartupNextInstance has an empty
 * handler, so a later launch's arguments go unused. Any exception escaping startup is sent as an
 * analytics exception event.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
using Torlavex.Analysis;
using Torlavex.Analysis.Models;

namespace ZipAnomalyDetection
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var application = new SingleApplicationWrapper();

                application.Startup += (sender, e) =>
                {
                    // Cleared on every start, even without arguments; MainWindowVm.Close writes it
                    // again when the window closes.
                    TorlaVex.Stores.LocalStore.Instance.Set("IsNeverShowZipNotify", false);
                    if(e.CommandLine.Count!=0)
                    {
                        AnalysisManagerLocalEx.InitByLocalPC(AnalysisManager.Instance,
                            new AnalysisApiConfig(), new AnalysisAppOptions
                            {
                                AppVersion = TorlaVex.AppInfo.Instance.Version,
                                FirstInstall = 0,
                                FirstLaunch = 0,
                                LastUpdate = 0,
                                Package = TorlaVex.AppInfo.Instance.PackageName,
                                Platform = TorlaVex.AppInfo.Instance.Platform
                            });
                        // Must be set before app.Run, because the view model's Loaded command
                        // reads Args[0].
                        ApplicationInfo.Instance.Args = e.CommandLine.ToArray();
                        var app = new App();
                        // A language failure is swallowed so that it cannot stop the window from
                        // opening.
                        try
                        {
                            Languages.Language.Instance.SetLanguage();
                        }
                        catch (Exception)
                        {
                        }
                        app.Run();
                    }
                };

                application.StartupNextInstance += (sender, e) => { };

                application.Run(args);
            }
            catch (Exception e)
            {
                // The process still ends, but the failure is logged.
                AnalysisManager.Instance.SendExceptionEvent(e);
            }
        }
    }
}
