/*
 * Starts the application after logging and bootstrap setup. It either runs a headless batch
 * conversion or shows the GTK main window once a single-instance handler lets this process
 * through. Files passed by later instances arrive via NewInstanceStarted and are opened on the
 * main thread. Closing the window runs shutdown on a worker task while the GTK loop keeps turning.
 */
using Gdk;
using Gtk;
using Velbebex.Common.Types.Tracer;
using Velbebex.Helpers.Files;
using Velbebex.Interop.Common.SingleApplicationInstanceHandling;
using Velbebex.ViewModels;
using Velbebex.ViewModels.MainWindow;
using GarraRio.GTK.MainWindow;
using Velbebex.MVVM.IoC;
using Velbebex.Interfaces.Application;
using System.Reactive.Disposables;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Analytics;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.PopupService;
using System.Diagnostics;
using Velbebex.Interfaces;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace GarraRioViews
{
    internal static class Program
    {
        /// <summary>
        /// Set in the static constructor, before Main runs, and used as the start of the reported
        /// boot time.
        /// </summary>
        private static readonly DateTime bootStartTime;

        private static void Main(
          string[] args)
        {
            Bootstrap.MinimalSetupForLogging();
            Bootstrap.LogApplicationNameOem();
            Bootstrap.LogInfo();
            Bootstrapper.Initialize();
            SingleApplicationInstanceHandler applicationInstanceHandler = new SingleApplicationInstanceHandler();
            applicationInstanceHandler.NewInstanceStarted += OnNewInstanceStarted;
            // Registering the unsubscription with the application disposables detaches the handler
            // when those are disposed.
            VelbebexIoC.Default.Resolve<IApplicationDisposables>(VelbebexIoC.DefaultInstanceName).Add(Disposable.Create(() => applicationInstanceHandler.NewInstanceStarted -= OnNewInstanceStarted));
            // Only an exact first argument of BatchConvert selects the headless path; that path
            // never initialises GTK or opens a window.
            if (args.Length != 0 && args[0] == "BatchConvert")
            {
                Bootstrap.Initialise();
                Bootstrapper.Initialize();
                Bootstrapper.RegisterViewModels();
                PPS.BatchConvertCommand batchCommand = new PPS.BatchConvertCommand();
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Running {batchCommand}");
                batchCommand.Run(args, Velbebex.GarraRio.Bootstrap.Root().Session);
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Closing {batchCommand}");
                Bootstrap.ShutDown();
            }
            else
            {
                // Runs without registering with the handler when three things hold: no
                // single-instance limit is active, another instance exists, and there is either no
                // argument or a first argument that is not an associated file. In every other case
                // Start decides, and a false result ends this process without running the
                // application.
                if (!SingleApplicationInstanceHandler.SingleInstanceLimitActive && applicationInstanceHandler.HasExistingInstance() && (args.Length == 0 || args.Length != 0 && !PPS.AssociatedFiles.IsAssociated(args[0])))
                {
                    RunApplication(args);
                }
                else
                {
                    if (!applicationInstanceHandler.Start(args))
                        return;
                    RunApplication(args);
                }
            }
        }

        private static void OnNewInstanceStarted(object sender, StartUpEventArgs e)
        {
            OpenFilesOnMainThread(e.Args);
        }

        private static void RunApplication(string[] args)
        {
            // GTK must be initialised before the GLib synchronization context is installed, so
            // that continuations captured on this thread are posted to the GTK main loop.
            Gtk.Application.Init();
            SynchronizationContext.SetSynchronizationContext(new GLib.GLibSynchronizationContext());
            Bootstrap.Initialise();
            Bootstrapper.Initialize();
            Bootstrapper.RegisterViewModels();
            // Only the first argument is passed on as a file path; it stays null when there are no
            // arguments.
            string str = null;
            if (args.Length != 0)
            {
                str = args[0];
            }

            RunMainWindow(str);
        }

        public static void OpenFilesOnMainThread(string[] args)
        {
            VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName).InvokeOnMainThread(() =>
            {
                // Touches the locator's MainView before any file is opened; the value itself is
                // discarded.
                ResolveMainWindow();
                if (args.Length == 0)
                    return;
                string localPath = args[0];
                if (PPS.AssociatedFiles.IsAssociated(localPath))
                {
                    OpenAssociatedFile(localPath);
                }
                else
                {
                    LoadFile(localPath);
                }
            });
        }

        private static void ResolveMainWindow()
        {
            _ = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName).MainView as GarraRio.GTK.MainWindow.MainWindow;
        }

        private static void LoadFile(string path)
        {
            Velbebex.GarraRio.Bootstrap.Root().Session.Files.FileLoader.Load(LoadFileSettings.CreateFromProgress(path, true), out GarraRioFileType _, false);
        }

        private static void OpenAssociatedFile(string path)
        {
            PPS.AssociatedFiles.Open(path);
        }

        private static void RunMainWindow(string filePath)
        {
            MainWindowViewModel model = new MainWindowViewModel();
            GarraRio.GTK.MainWindow.MainWindow mainWindow = new GarraRio.GTK.MainWindow.MainWindow(model);
            VelbebexIoC.Default.Register<IPopupService, GarraRio.GTK.Helpers.PopupService.PopupService>().PreCreateInstance();
            // The array always has one element, which is null when no file path was given.
            PPS.StartUp.Run(new string[1] { filePath }, model.SetupDialogs, Velbebex.GarraRio.Bootstrap.Root().Session.Files);
            mainWindow.Show();
            // Boot time runs from the static constructor to the moment the window is shown.
            AnalyticsReporter.PostTimedEvent("ApplicationBootTime", DateTime.Now.Subtract(bootStartTime), "ApplicationLifeTime");
            mainWindow.Hidden += (sender, e) =>
            {
                // Shutdown and model disposal run on a worker task while this handler keeps
                // pumping GTK with non-blocking iterations. The interface therefore keeps
                // processing events, including work posted to the main thread, until the task
                // finishes.
                Task shutdownTask = Task.Factory.StartNew(() =>
                {
                    Bootstrap.ShutDown();
                    model.Dispose();
                });
                while (!shutdownTask.IsCompleted)
                {
                    Gtk.Application.RunIteration(false);
                }
                // The task has already completed here; Wait rethrows any exception it ended with.
                shutdownTask.Wait();
                ReactiveTracer.TraceListener?.Close();
                mainWindow.Dispose();
                // Quitting the loop lets Application.Run in RunMainWindow return.
                Gtk.Application.Quit();
            };
            Gtk.Application.Run();
        }

        static Program()
        {
            ProcessWatchdog.StartWatchdog();
            bootStartTime = DateTime.Now;
        }
    }
}
