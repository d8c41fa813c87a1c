using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Feedback;
using Velbebex.Services.Layouts;
using Velbebex.Services.OptionsPanel;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Services.Lifetime;

namespace Velbebex.ViewModels
{
    /// <summary>
    /// Start and end of the view-model layer, in the order Program and the Bootstrapper call it:
    /// MinimalSetupForLogging, LogApplicationNameOem, LogInfo, Initialise, RegisterFundamentalTypes,
    /// RegisterModelTypes, Begin, and at the end ShutDown. Each area registers its models in its
    /// own part of this class (Bootstrap.&lt;Area&gt;.cs) by implementing its partial method.
    /// </summary>
    public static partial class Bootstrap
    {
        public const string ApplicationName = "GarraRio";
        public const string OemName = "Velbebex";

        private static readonly object Sync = new object();
        private static readonly LoggingExceptionHandler ExceptionHandler = new LoggingExceptionHandler();
        private static bool _loggingSetUp;
        private static bool _initialised;
        private static bool _begun;
        private static bool _shutDown;

        static partial void RegisterCaptureModels();
        static partial void RegisterChannelsModels();
        static partial void RegisterTriggersModels();
        static partial void RegisterMasksModels();
        static partial void RegisterMeasurementsModels();
        static partial void RegisterMathsModels();
        static partial void RegisterSerialModels();
        static partial void RegisterSiggenModels();
        static partial void RegisterFilesModels();
        static partial void RegisterSettingsModels();

        /// <summary>
        /// Handles exceptions that escape work on the synchronizer and the GLib main loop: they
        /// are logged.
        /// </summary>
        public static ISynchronizedExceptionHandler SynchronizedExceptionHandler => ExceptionHandler;

        /// <summary>The folder of the program's own files (logs, settings) in the user's data folder.</summary>
        public static string DataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName);

        /// <summary>The log file that <see cref="MinimalSetupForLogging"/> opens.</summary>
        public static string LogFile => Path.Combine(DataFolder, "Logs", ApplicationName + ".log");

        /// <summary>
        /// Opens the log file, so that the start-up can be traced from its first step. A second
        /// call does nothing.
        /// </summary>
        public static void MinimalSetupForLogging()
        {
            lock (Sync)
            {
                if (_loggingSetUp)
                {
                    return;
                }

                if (ReactiveTracer.TraceListener == null && !ReactiveTracer.OpenLogFile(LogFile))
                {
                    // No writable log file: trace to the console instead.
                    ReactiveTracer.TraceListener = new ConsoleTraceListener(true);
                }

                _loggingSetUp = true;
            }
        }

        /// <summary>Logs the application name, its maker and its version.</summary>
        public static void LogApplicationNameOem()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info,
                $"{ApplicationName} {ApplicationVersion} ({OemName})", "Application");
        }

        /// <summary>Logs the machine, the operating system, the runtime and the culture.</summary>
        public static void LogInfo()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info,
                $"OS: {Environment.OSVersion}, 64-bit: {Environment.Is64BitProcess}, CLR: {Environment.Version}, " +
                $"Mono: {Type.GetType("Mono.Runtime") != null}, processors: {Environment.ProcessorCount}, " +
                $"culture: {CultureInfo.CurrentCulture.Name}, UI culture: {CultureInfo.CurrentUICulture.Name}",
                "Application");
        }

        /// <summary>
        /// Sets up what the rest of the start needs before any registration: the data folder and
        /// the handlers of exceptions that nothing else catches. A second call does nothing.
        /// </summary>
        public static void Initialise()
        {
            lock (Sync)
            {
                if (_initialised)
                {
                    return;
                }

                MinimalSetupForLogging();

                try
                {
                    Directory.CreateDirectory(DataFolder);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Warning, "Data folder not available: " + e.Message, "Application");
                }

                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
                _shutDown = false;
                _initialised = true;
            }
        }

        /// <summary>
        /// Registers the types every other registration relies on: the event publisher, the
        /// application disposables, the exception handler, the options panel and layout
        /// settings, and the more-tools model. Registrations already made are kept.
        /// </summary>
        public static void RegisterFundamentalTypes()
        {
            var ioc = VelbebexIoC.Default;

            if (!ioc.IsRegistered<IEventPublisher>())
            {
                ioc.Register<IEventPublisher, EventPublisher>();
            }

            if (!ioc.IsRegistered<IApplicationDisposables>())
            {
                ioc.Register<IApplicationDisposables, ApplicationDisposables>();
            }

            ioc.RegisterInstance<ISynchronizedExceptionHandler>(ExceptionHandler);
            ioc.RegisterInstance<IOptionsPanelService>(OptionsPanelService.Instance);
            ioc.RegisterInstance(OptionsPanelService.Instance);
            ioc.RegisterInstance(LayoutPreferences.Instance);
            ioc.RegisterInstance(MoreToolsModel.Instance);
            ioc.RegisterInstance(LightboxModel.Instance);
            ioc.RegisterInstance(ApplicationStateModel.Instance);

            if (!ioc.IsRegistered<IUsageTimeService>())
            {
                ioc.Register<IUsageTimeService, UsageTimeService>();
            }
        }

        /// <summary>
        /// Registers the models of every area, through the partial methods each area implements
        /// in its own part of this class.
        /// </summary>
        public static void RegisterModelTypes()
        {
            RegisterCaptureModels();
            RegisterChannelsModels();
            RegisterTriggersModels();
            RegisterMasksModels();
            RegisterMeasurementsModels();
            RegisterMathsModels();
            RegisterSerialModels();
            RegisterSiggenModels();
            RegisterFilesModels();
            RegisterSettingsModels();
        }

        /// <summary>
        /// Starts the view-model layer once every service and view is registered: the tools
        /// that the main window itself opens get their open actions.
        /// </summary>
        public static void Begin()
        {
            lock (Sync)
            {
                if (_begun)
                {
                    return;
                }
                _begun = true;
            }

            var tools = MoreToolsModel.Instance;
            if (!tools.CanOpen("MoreTools"))
            {
                tools.RegisterOpenAction("MoreTools", MoreToolsOptionsPanelViewModel.Toggle);
            }

            if (!tools.CanOpen("FullscreenMode"))
            {
                tools.RegisterOpenAction("FullscreenMode", FullscreenMode.Toggle);
            }

            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IKeyboardService>() && ioc.IsRegistered<IApplicationDisposables>())
            {
                ioc.Resolve<IApplicationDisposables>().Add(
                    ioc.Resolve<IKeyboardService>().RegisterShortcut(FullscreenMode.ShortcutKey, FullscreenMode.Toggle));
            }

            if (!tools.CanOpen("ChannelLabels") && ioc.IsRegistered<ChannelSettingsModel>())
            {
                tools.RegisterOpenAction("ChannelLabels", () => MainWindow.UtilityMembers.Toggle("ChannelLabels", () =>
                    new ChannelLabelsMemberHeaderViewModel(new ChannelLabelsMemberBodyViewModel(ioc.Resolve<ChannelSettingsModel>()))));
            }

            ReactiveTracer.WriteLine(TraceLevel.Info, "View models started", "Application");
        }

        /// <summary>
        /// Ends the view-model layer: closes the options panel and disposes everything added to
        /// <see cref="IApplicationDisposables"/>. A second call does nothing until the next
        /// <see cref="Initialise"/>.
        /// </summary>
        public static void ShutDown()
        {
            lock (Sync)
            {
                if (_shutDown)
                {
                    return;
                }
                _shutDown = true;
            }

            ReactiveTracer.WriteLine(TraceLevel.Info, "Shutting down", "Application");

            try
            {
                OptionsPanelService.Instance.Close();

                var ioc = VelbebexIoC.Default;
                if (ioc.IsRegistered<IApplicationDisposables>())
                {
                    ioc.Resolve<IApplicationDisposables>().Dispose();
                    // A fresh set takes later additions, for a start that follows in the same process.
                    ioc.Register<IApplicationDisposables, ApplicationDisposables>();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(e);
            }

            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;

            lock (Sync)
            {
                _initialised = false;
                _begun = false;
            }

            ReactiveTracer.WriteLine(TraceLevel.Info, "Shut down", "Application");
        }

        private static string ApplicationVersion =>
            typeof(Bootstrap).Assembly.GetName().Version?.ToString() ?? "0.0.0.0";

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                ExceptionHandler.Handle(exception);
            }
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ExceptionHandler.Handle(e.Exception);
            e.SetObserved();
        }
    }
}
