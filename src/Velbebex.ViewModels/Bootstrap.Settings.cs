using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Feedback;
using Velbebex.MVVM.Resources;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Annotations;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Feedback;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>The settings file the "LastSettings" start-up loads, written at shut-down.</summary>
        public static string LastSettingsFile => SettingsFolder.File("LastSettings." + GarraRioFileType.Settings.GetExtension());

        /// <summary>
        /// Registers the preferences, keyboard shortcuts and feedback models; applies the
        /// preferences (theme, usage statistics, language, trace line thickness, measurement
        /// system, start-up behaviour); attaches the chosen shortcut configuration to the keyboard
        /// service; adds the usage-statistics notice to the start-up dialogs; registers what opens the
        /// Settings, Notes, Annotations, Help, Send feedback and About tools; and shows the feedback
        /// prompt as the main window closes, unless "do not show again" was ticked.
        /// </summary>
        static partial void RegisterSettingsModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<PreferencesModel>())
            {
                return;
            }

            var preferences = PreferencesModel.Instance;
            ioc.RegisterInstance(preferences);
            ioc.RegisterInstance(FeedbackModel.Instance);
            var shortcuts = KeyboardShortcutsModel.Instance;
            ioc.RegisterInstance(shortcuts);
            ioc.Register<SettingsOptionPanelViewModel>().Factory(t => new SettingsOptionPanelViewModel());

            if (ioc.IsRegistered<Localizer>() && preferences.Language != Localizer.FallbackCultureName)
            {
                try
                {
                    ioc.Resolve<Localizer>().SetCulture(preferences.Language);
                }
                catch (System.Globalization.CultureNotFoundException)
                {
                    preferences.Language = Localizer.FallbackCultureName;
                }
            }

            var session = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>() : null;
            if (session != null)
            {
                session.Renderer.TraceLineWidth = preferences.TraceLineThickness;
                preferences.Changed += name =>
                {
                    if (name == nameof(PreferencesModel.TraceLineThickness)) session.Renderer.TraceLineWidth = preferences.TraceLineThickness;
                };
                shortcuts.RegisterCommand("StartStopCapture", session.Engine.Toggle);
            }

            // The measurement system the preferences keep.
            if (ioc.IsRegistered<MeasurementsModel>())
            {
                ioc.Resolve<MeasurementsModel>().MeasurementSystem = preferences.MeasurementSystem;
            }

            // This runs before Velbebex.Services.Bootstrap.RegisterTypes, which leaves a keyboard
            // service registered here as it is: the main window resolves this same instance.
            if (!ioc.IsRegistered<IKeyboardService>())
            {
                ioc.Register<IKeyboardService, KeyboardService>();
            }

            shortcuts.Attach(ioc.Resolve<IKeyboardService>());

            ApplyStartUp(preferences);

            // The usage-statistics notice shows at start-up (once at a time) until it has been answered.
            StartUpDialogs.Add(() =>
            {
                if (!preferences.UsageStatisticsNoticeShown && !(LightboxModel.Instance.Current is UsageStatisticsNotificationViewModel))
                    Lightboxes.Open(new UsageStatisticsNotificationViewModel());
            });

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("Settings", () => TogglePanel<SettingsOptionPanelViewModel>());
            tools.RegisterOpenAction("Notes", OpenNotes);
            tools.RegisterOpenAction("Annotations", AddAnnotation);
            tools.RegisterOpenAction("Help", () => Browser.Open(Browser.HelpUrl));
            tools.RegisterOpenAction("SendFeedback", () =>
                FileActions.ShowModal(new FeedbackDialogViewModel(FeedbackModel.Instance, preferences)));
            // The feedback prompt also shows as the main window closes, unless "do not show again" was ticked.
            ioc.RegisterInstance<IUsageTimeService>(new UsageTimeService
            {
                Message = () =>
                {
                    if (!preferences.FeedbackDoNotShowAgain) FileActions.ShowModal(new FeedbackDialogViewModel(FeedbackModel.Instance, preferences));
                }
            });
            tools.RegisterOpenAction("About", () =>
                Lightboxes.Open(new AboutBoxViewModel(ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>() : null)));
            ReactiveTracer.WriteLine(TraceLevel.Info, "Settings models registered", "Settings");
        }

        /// <summary>
        /// "LastSettings" loads the settings kept at the last shut-down; "LastFile" opens the last
        /// file saved or opened. At shut-down the settings are kept for the next start.
        /// </summary>
        private static void ApplyStartUp(PreferencesModel preferences)
        {
            var files = FilesModel.Instance;
            try
            {
                if (preferences.StartUp == "LastSettings" && File.Exists(LastSettingsFile))
                {
                    files.Apply(WaveformFileFormat.Load(LastSettingsFile), false);
                }
                else if (preferences.StartUp == "LastFile" && File.Exists(preferences.LastFile))
                {
                    files.Open(preferences.LastFile);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is FormatException)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "Start-up settings not loaded: " + e.Message, "Settings");
            }

            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IApplicationDisposables>())
            {
                ioc.Resolve<IApplicationDisposables>().Add(Disposable.Create(() =>
                {
                    try
                    {
                        WaveformFileFormat.Save(LastSettingsFile, files.CreateFile(null));
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                    {
                        ReactiveTracer.WriteLine(TraceLevel.Warning, "Settings not kept: " + e.Message, "Settings");
                    }
                }));
            }
        }

        /// <summary>Shows or hides the notes row under the graphs (the notes are saved with the capture).</summary>
        private static void OpenNotes()
        {
            MainWindow.UtilityMembers.Toggle("Notes", () => new Viewports.UtilityViewports.Notes.NotesMemberHeaderViewModel(
                new Viewports.UtilityViewports.Notes.NotesMemberBodyViewModel(new Notes.NotesViewModel(FilesModel.Instance))));
        }

        /// <summary>Adds a text note in the middle of the first graph.</summary>
        private static void AddAnnotation()
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<UtilityViewportGridViewModel>()) return;
            var graph = ioc.Resolve<UtilityViewportGridViewModel>().Main?.Graphs.FirstOrDefault();
            graph?.TextAnnotations.Add(new TextAnnotationViewModel(graph.TextAnnotations, "Note"));
        }
    }
}
