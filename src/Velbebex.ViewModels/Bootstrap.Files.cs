/*
 * Registers the file, vehicle details and setup wizard models once, points the shared file loader
 * at FilesModel.Open, and links file annotations to the main graph in both directions. FilesModel
 * pulls notes through AnnotationsSource from the first graph of the main viewport, and pushes a
 * file's notes back through AnnotationsLoaded into ShowAnnotations, which swaps them in on the
 * main thread. The tool actions open dialogs or lightboxes. The setup wizard and guided tests get
 * the channels and timebase models only when they are registered, and null otherwise.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Annotations;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using Velbebex.ViewModels.SetupWizard.Warnings;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the files, vehicle details and setup wizard models; makes the program's file
        /// loader (Bootstrap.Root().Session.Files.FileLoader) open data and settings files and the batch command
        /// convert them; and registers what opens the Save, Open, Print, Copy as image, Copy as
        /// text, Vehicle details, Setup wizard and Guided tests tools.
        /// </summary>
        static partial void RegisterFilesModels()
        {
            var ioc = VelbebexIoC.Default;
            // Once FilesModel is registered, this method has already run, so a second call
            // registers nothing and subscribes nothing again.
            if (ioc.IsRegistered<FilesModel>())
            {
                return;
            }

            var files = FilesModel.Instance;
            ioc.RegisterInstance(files);
            ioc.RegisterInstance(VehicleDetailsModel.Instance);

            // The loader ignores the type argument, so data files and settings files both go
            // through files.Open with the path alone.
            Velbebex.GarraRio.Bootstrap.Root().Session.Files.FileLoader.Loader = (settings, type) => files.Open(settings.Path);
            // Each note becomes a TextAnnotationData with its text, proportional position and
            // absolute size. With no main graph, the source gives null rather than an empty list.
            files.AnnotationsSource = () => MainGraph()?.TextAnnotations
                .Select(a => new TextAnnotationData(a.Value, a.ProportionalX, a.ProportionalY, a.AbsoluteWidth, a.AbsoluteHeight)).ToList();
            // Unsubscribing first leaves a single subscription, so ShowAnnotations runs once per
            // load even if it was already attached.
            files.AnnotationsLoaded -= ShowAnnotations;
            files.AnnotationsLoaded += ShowAnnotations;

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("SaveFile", FileActions.ShowSaveDialog);
            tools.RegisterOpenAction("OpenFile", FileActions.ShowRecentFiles);
            tools.RegisterOpenAction("Print", FileActions.Print);
            tools.RegisterOpenAction("CopyAsImage", () => FileActions.CopyAsImage());
            tools.RegisterOpenAction("CopyAsText", () => FileActions.CopyAsText());
            tools.RegisterOpenAction("VehicleDetails", OpenVehicleDetails);
            tools.RegisterOpenAction("SetupWizard", OpenSetupWizard);
            tools.RegisterOpenAction("GuidedTests", OpenGuidedTests);
            ReactiveTracer.WriteLine(TraceLevel.Info, "Files models registered", "Files");
        }

        /// <summary>The graph of the main viewport, which the Annotations tool puts its notes on.</summary>
        private static GraphViewModel MainGraph()
        {
            var ioc = VelbebexIoC.Default;
            // Gives null when the grid is not registered, when it has no main viewport, or when
            // that viewport has no graphs.
            return ioc.IsRegistered<UtilityViewportGridViewModel>() ? ioc.Resolve<UtilityViewportGridViewModel>().Main?.Graphs.FirstOrDefault() : null;
        }

        /// <summary>The notes of a file opened replace the graph's (on the main thread).</summary>
        private static void ShowAnnotations(IReadOnlyList<TextAnnotationData> annotations)
        {
            // The graph's collection is changed only on the main thread, and the list passed in is
            // read there when the action runs.
            Synchronizer.Current.InvokeOnMainThread(() =>
            {
                var notes = MainGraph()?.TextAnnotations;
                if (notes == null) return;
                // The notes are copied with ToList before removal, so the collection is never
                // changed while it is enumerated. The file's notes replace the old ones
                // completely, and an empty list just clears the graph.
                foreach (var old in notes.ToList()) notes.Remove(old);
                foreach (var a in annotations)
                {
                    // Each note is given the collection it belongs to. Text and position go
                    // through the constructor, and the absolute size is set afterwards.
                    notes.Add(new TextAnnotationViewModel(notes, a.Text, a.X, a.Y) { AbsoluteWidth = a.Width, AbsoluteHeight = a.Height });
                }
            });
        }

        /// <summary>Opens the vehicle details lightbox in the layout the ExpandedVehicleDetailsEnabled flag chooses.</summary>
        private static void OpenVehicleDetails()
        {
            // A non-empty feature flag value decides, with false as the default. An empty value
            // falls back to the app feature setting, also with false as the default.
            var extended = FeatureFlag.GetValue("ExpandedVehicleDetailsEnabled") != string.Empty
                ? FeatureFlag.IsEnabled("ExpandedVehicleDetailsEnabled", false)
                : AppFeatures.FeatureSupported("ExpandedVehicleDetailsEnabled", false);
            if (extended) Lightboxes.Open(new ExtendedVehicleDetailsViewModel(VehicleDetailsModel.Instance));
            else Lightboxes.Open(new VehicleDetailsViewModel(VehicleDetailsModel.Instance));
        }

        /// <summary>
        /// Opens the setup wizard lightbox with the channels and timebase models. Either one is
        /// null when it is not registered, so the wizard gets whatever has been set up so far.
        /// </summary>
        private static void OpenSetupWizard()
        {
            var ioc = VelbebexIoC.Default;
            var channels = ioc.IsRegistered<ChannelSettingsModel>() ? ioc.Resolve<ChannelSettingsModel>() : null;
            var timebase = ioc.IsRegistered<TimebaseModel>() ? ioc.Resolve<TimebaseModel>() : null;
            Lightboxes.Open(new SetupWizardViewModel(channels, timebase));
        }

        /// <summary>Opens the guided tests; the setup wizard while the views of their tabs are not registered.</summary>
        private static void OpenGuidedTests()
        {
            var ioc = VelbebexIoC.Default;
            var locator = ioc.IsRegistered<IViewLocator>() ? ioc.Resolve<IViewLocator>() : null;
            // Falls back to the setup wizard when there is no view locator, or when it has no view
            // for the test selection or warnings view model.
            if (locator == null || !locator.IsRegistered<SetupWizardSelectTestViewModel>() || !locator.IsRegistered<SetupWizardWarningsViewModel>())
            {
                OpenSetupWizard();
                return;
            }

            var channels = ioc.IsRegistered<ChannelSettingsModel>() ? ioc.Resolve<ChannelSettingsModel>() : null;
            var timebase = ioc.IsRegistered<TimebaseModel>() ? ioc.Resolve<TimebaseModel>() : null;
            Lightboxes.Open(new GuidedTestsViewModel(channels, timebase));
        }
    }
}
