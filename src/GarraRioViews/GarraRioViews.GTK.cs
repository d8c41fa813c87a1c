/*
 * Wires the GTK front end into the VelbebexIoC container at start-up, in two stages. Initialize
 * sets up feature-flag lookup, a Synchronizer bound to a GLib synchronization context, the
 * environment and locale services, a GLib unhandled-exception hook and the view locator, then
 * traces when a marker file exists. RegisterViewModels then registers GTK-side services, dialogs
 * and pixbuf providers, runs the other assemblies' bootstrap steps, and fills the view locator
 * with view-model-to-view pairs. After that it calls Begin and creates the device controller. The
 * three one-time helpers share one lock and three flags, so repeating Initialize registers the
 * synchronizer, exception hook and locator only once. In this class only Initialize registers the
 * IViewLocator that RegisterViews resolves, so RegisterViewModels depends on Initialize having run
 * unless something else registers a locator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using GLib;
using Velbebex.Interfaces.Diagnostics;
using Velbebex.Interfaces.UI;
using Velbebex.Common.Types.Oem;
using Velbebex.Common.Types.Tracer;
using Velbebex.Common.Types.Events;
using Velbebex.ViewModels.Services.Lifetime;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Localisation;
using Velbebex.Interfaces.Analytics;
using Velbebex.Services.FeatureFlagging;
using GTK = GarraRio.GTK;
using ViewModels = Velbebex.ViewModels;

namespace GarraRioViews
{
    /// <summary>
    /// Static class, so all of its state lives in the four static fields below and is shared by
    /// every caller in the process; there is no instance to create or dispose.
    /// </summary>
    static class Bootstrapper
    {
        /// <summary>
        /// Single lock object used by all three guarded helpers, so each flag check and the
        /// registration it guards happen as one step, and a second thread entering any helper waits
        /// until the first has finished.
        /// </summary>
        static readonly object syncRoot = new object();

        /// <summary>
        /// Set to true only after the Synchronizer registration finishes inside the lock; a later
        /// InitializeSynchronizer call sees true and returns, so the first factory and its pair of
        /// schedulers are the only ones ever registered from here.
        /// </summary>
        static bool synchronizerInitialized;
        /// <summary>
        /// Guards the GLib exception subscription. Events in C# are multicast, so without this flag
        /// every repeated call would add another lambda, and each unhandled exception would then
        /// reach the handler once per subscription.
        /// </summary>
        static bool exceptionHandlerRegistered;
        /// <summary>
        /// Guards the IViewLocator registration in the same way, so Initialize can be called more
        /// than once without registering ViewLocator again.
        /// </summary>
        static bool viewLocatorRegistered;

        /// <summary>
        /// Runs the first-stage registrations in a fixed order: feature-flag provider,
        /// synchronizer, IEnvironment and ISystemLocaleResolver, fundamental view-model types,
        /// exception hook, then view locator. Only the three private helpers are idempotent; the
        /// flag provider, the two interface registrations and RegisterFundamentalTypes carry no
        /// guard, so a second Initialize repeats them.
        /// </summary>
        public static void Initialize()
        {
            // Registered before anything else, so flag lookups made by later steps, including the
            // ExpandedVehicleDetailsEnabled check in RegisterViews, run with this provider already
            // in place.
            Velbebex.Services.FeatureFlagging.FeatureFlag.RegisterAppConfigFeaturesFlagProvider();

            // Runs before RegisterFundamentalTypes and before the exception hook, so code in those
            // steps that resolves ISynchronizer finds the registration already present.
            InitializeSynchronizer();
            // Both interfaces are mapped to concrete types without a factory, so building the
            // instances is left to the container.
            VelbebexIoC.Default.Register<IEnvironment, AnalyticsEnvironment>();
            VelbebexIoC.Default.Register<ISystemLocaleResolver, SystemLocaleResolver>();

            // Runs before RegisterUnhandledExceptionHandler, whose Resolve of
            // ISynchronizedExceptionHandler therefore sees any registrations made here; swapping
            // the two calls would resolve the handler before them.
            ViewModels.Bootstrap.RegisterFundamentalTypes();
            RegisterUnhandledExceptionHandler();
            // Registered last in the guarded sequence; RegisterViews later resolves this
            // IViewLocator, so it must be in the container before RegisterViewModels runs.
            RegisterViewLocator();

            // The path is built from the root separator. On Linux it becomes
            // /tools/ThisIsAVelbebexMachine.txt. Only the file's presence is checked; its contents are
            // never read.
            if (File.Exists(
                Path.Combine(Path.DirectorySeparatorChar.ToString(), "tools", "ThisIsAVelbebexMachine.txt")))
            {
                // The message goes out at Info level with Device as its category; finding the file
                // changes nothing else in the start-up sequence.
                ReactiveTracer.WriteLine(TraceLevel.Info, "ThisIsAVelbebexMachine", "Device");
            }
        }

        /// <summary>
        /// Registers ViewLocator as the IViewLocator implementation at most once per process. The
        /// flag check and the registration both happen under the shared lock, so a concurrent
        /// second caller waits, then sees the flag and returns without touching the container.
        /// </summary>
        static void RegisterViewLocator()
        {
            lock (syncRoot)
            {
                // Already registered, so the existing registration is left as it is.
                if (viewLocatorRegistered)
                {
                    return;
                }

                VelbebexIoC.Default.Register<IViewLocator, ViewLocator>();

                // Set only after Register returns. If Register throws, the flag stays false, and a
                // later call tries the registration again instead of silently skipping it.
                viewLocatorRegistered = true;
            }
        }

        /// <summary>
        /// Routes exceptions reported through GLib's ExceptionManager to the container's
        /// ISynchronizedExceptionHandler. The handler is resolved once, before subscribing, and
        /// captured by the lambda, so a later change to the container's registration does not
        /// affect the hook that is already installed.
        /// </summary>
        static void RegisterUnhandledExceptionHandler()
        {
            lock (syncRoot)
            {
                if (exceptionHandlerRegistered)
                {
                    return;
                }

                // Resolved eagerly under the lock with the default instance name, so whatever
                // Resolve does for a missing registration happens here at start-up rather than at
                // the first unhandled exception.
                var exceptionHandler = VelbebexIoC.Default.Resolve<ISynchronizedExceptionHandler>(
                    VelbebexIoC.DefaultInstanceName);

                // Adds this lambda to the event's invocation list; the flag guard keeps it to a
                // single subscription. The lambda reads only ExceptionObject and sets nothing on
                // args, so any other behaviour after the event stays at ExceptionManager's own
                // defaults.
                ExceptionManager.UnhandledException += (args) =>
                {
                    // ExceptionObject is cast with as, so a value that is not an Exception becomes
                    // null and is skipped by the check below instead of throwing an
                    // InvalidCastException inside the handler.
                    var exception = args.ExceptionObject as Exception;
                    if (exception != null)
                    {
                        // Event handlers run synchronously on the thread that raised the event,
                        // and this lambda does no thread switching itself, so Handle is entered on
                        // that same thread.
                        exceptionHandler.Handle(exception);
                    }
                };

                // Set after the subscription; if Resolve above throws, the flag stays false and no
                // lambda has been added, so a later call can try again.
                exceptionHandlerRegistered = true;
            }
        }

        /// <summary>
        /// Second start-up stage: registers GTK services, pixbuf providers, file dialogs, popup and
        /// request registers and the shared table store, then runs the model, Linux interop and
        /// services bootstrap steps. It then maps view models to views, calls Begin and creates the
        /// device controller. Unlike the three helpers it has no guard flag, so each call repeats
        /// every registration and calls Begin and CreateDeviceController again.
        /// </summary>
        public static void RegisterViewModels()
        {
            // Kept in a local so the GtkDialogService factory below can capture it and resolve
            // IEventPublisher from the same container when the factory runs.
            var container = VelbebexIoC.Default;

            // Registered ahead of RegisterModelTypes, so this registration is already in the
            // container if anything resolved during that call asks for it.
            container.Register<Velbebex.Services.Themes.INativeThemeResolver, NativeThemeResolver>();

            ViewModels.Bootstrap.RegisterModelTypes();

            // IMessageBoxService is bound to the DummyMessageBoxService class from the Services
            // namespace rather than to a GTK type; the two dialog services below are the
            // GTK-specific ones.
            container.Register<IMessageBoxService, Velbebex.Services.DummyMessageBoxService>();
            // The factory ignores its type argument and builds a new GtkSaveFileDialogService each
            // time the container invokes it; how often that happens depends on the container's
            // lifetime rules, not on this code.
            container.Register<Velbebex.Services.Dialogs.INativeFileDialogService, GtkSaveFileDialogService>()
                .Factory(type => new GtkSaveFileDialogService());
            // IEventPublisher is resolved inside the factory, when the dialog service is built,
            // not at registration time; it therefore only needs to be registered by the time
            // IDialogService is first resolved, and later registrations in this method still
            // count.
            container.Register<Velbebex.Services.Dialogs.IDialogService, GtkDialogService>()
                .Factory(type => new GtkDialogService(container.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName)));
            // IApplicationModel is served by ApplicationLifetimeModel, from the lifetime services
            // namespace imported at the top.
            container.Register<IApplicationModel, ApplicationLifetimeModel>();

            // The six pixbuf and icon providers are registered by concrete type only, with no
            // interface mapping, so callers have to request the concrete class from the container.
            container.Register<PixbufThemedIconProvider>();
            container.Register<PixbufUpDownIconProvider>();
            container.Register<GTK.Helpers.Theme.ContextHelpPixbufProvider>();
            container.Register<GTK.Helpers.Theme.OptionsPanelPixbufProvider>();
            container.Register<GTK.Helpers.Theme.LozengePixbufProvider>();
            container.Register<PixbufTitleBarIconProvider>();

            // The same two classes are also mapped as views for OpenDialogViewModel and
            // SaveDialogViewModel in RegisterViews, so changes to their constructors affect both
            // the container and the view locator.
            container.Register<IOpenFileDialog, OpenFileDialogBase>();
            container.Register<ISaveFileDialog, SaveFileDialog>();

            // The popup service interface from the Services namespace is bound to the GTK
            // implementation reached through the GTK alias.
            container.Register<Velbebex.Services.PopupService.IPopupService, GTK.Helpers.PopupService.PopupService>();
            // Both request registers are registered by concrete type, with no interface and no
            // factory.
            container.Register<DockRequestRegister>();
            container.Register<ViewRequestRegister>();

            // One store is created eagerly here, before any resolve, and both registrations below
            // return this same object. Code that resolves the concrete TableBackendStore and code
            // that resolves ITableBackendStore therefore share one instance and its state.
            var tableBackendStore = new GTK.Controls.Table.TableBackendStore();
            container.Register<GTK.Controls.Table.TableBackendStore>().Factory(type => tableBackendStore);
            // Like the line above, the factory ignores its type argument and returns the captured
            // store; without it, which object the interface resolves to would be left to the
            // container, and the two kinds of caller could end up with separate stores.
            container.Register<Velbebex.Interfaces.Table.ITableBackendStore, GTK.Controls.Table.TableBackendStore>()
                .Factory(type => tableBackendStore);

            // ExportFileDialog and OpenTemplateFileDialog are registered here by concrete type and
            // also appear as views for ExportFileDialogViewModel and
            // OpenTemplateFileDialogViewModel in RegisterViews.
            container.Register<ExportFileDialog>();
            container.Register<OpenTemplateFileDialog>();

            // Clipboard, sound and sleep-notification interfaces from the common and interface
            // namespaces get their implementations here.
            container.Register<Velbebex.Common.Interfaces.IClipboard, ClipboardService>();
            container.Register<Velbebex.Common.Interfaces.ISoundFactory, SoundFactory>();
            container.Register<Velbebex.Interfaces.ISleepNotifier, SleepNotifier>();

            // The Linux interop and services bootstrap steps run after every GTK registration
            // above, so any of those types they resolve already exists, and they finish before
            // RegisterViews and Begin.
            Velbebex.Interop.Linux.Bootstrap.RegisterTypes();
            Velbebex.Services.Bootstrap.RegisterTypes();

            // View mappings are filled in before Begin, so they are already present for anything
            // Begin does with the view locator.
            RegisterViews();

            // Begin runs after every registration in this method; moving it earlier would run it
            // while later registrations and the view mappings are still missing.
            ViewModels.Bootstrap.Begin();

            // The device controller is created last, after Begin has run.
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
        }

        /// <summary>
        /// Maps view-model types to the GTK widgets that display them, one Register call per pair,
        /// with the first type argument taken from the ViewModels namespace and the second the
        /// view. Only the vehicle-details block depends on runtime input, a feature flag; all other
        /// pairs are registered unconditionally. The method has no guard, so each call of
        /// RegisterViewModels repeats all of these calls.
        /// </summary>
        static void RegisterViews()
        {
            // Resolved once with the default instance name and reused for every call below; in
            // this class only RegisterViewLocator registers an IViewLocator.
            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

            // View types written with the GTK prefix come through the GarraRio.GTK alias, while
            // unqualified ones such as RulersMeasurementView are found through the enclosing
            // namespace or the using directives at the top.
            viewLocator.Register<ViewModels.Toolbars.ToolbarTrayViewModel, GTK.Toolbars.ToolbarTrayView>();
            viewLocator.Register<ViewModels.Toolbars.NotificationLogoToolbarViewModel, GTK.Toolbars.NotificationLogoToolbarView>();

            // Graph section. RulerCrossingPointsViewModel and FrequencyRulerMeasurementViewModel
            // both map to RulerCrossingPointsView, so a change to that view affects both kinds of
            // ruler measurement.
            viewLocator.Register<ViewModels.Graph.GraphViewModel, GTK.Graph.GraphView>();
            viewLocator.Register<ViewModels.Graph.RulersMeasurementViewModel, RulersMeasurementView>();
            viewLocator.Register<ViewModels.Graph.SingleRulerMeasurementViewModel, SingleRulerMeasurementView>();
            viewLocator.Register<ViewModels.Graph.RulerCrossingPointsViewModel, GTK.Graph.RulerCrossingPointsView>();
            viewLocator.Register<ViewModels.Graph.FrequencyRulerMeasurementViewModel, GTK.Graph.RulerCrossingPointsView>();
            viewLocator.Register<ViewModels.Graph.ZoomOverviewViewModel, ZoomOverviewView>();
            // Channel options: the group and options container, then one view per channel setting,
            // with the probe pairs nested under the Probes namespace.
            viewLocator.Register<ViewModels.ChannelOptions.ChannelGroupViewModel, GTK.ChannelOptions.ChannelGroupView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelOptionsViewModel, GTK.ChannelOptions.ChannelOptionsView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelEnabledOptionViewModel,
                GTK.ChannelOptions.ChannelEnabledOptionView>();
            // Probe views: one option view, the manage dialog, child buttons, four separate
            // parent-button kinds, group rows and the K-factor view; each parent-button view model
            // has its own view type rather than a shared one.
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ChannelProbeOptionViewModel,
                ChannelProbeOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ManageProbesViewModel,
                ManageProbesView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ProbeChildButtonViewModel,
                GTK.ChannelOptions.Probes.ProbeChildButtonView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel,
                GTK.ChannelOptions.Probes.X1ProbeParentButtonView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.IntelligentX1ProbeParentButtonViewModel,
                GTK.ChannelOptions.Probes.IntelligentX1ProbeParentButtonView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel,
                GTK.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.CustomProbeParentButtonViewModel,
                GTK.ChannelOptions.Probes.CustomProbeParentButtonView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ProbeGroupRowViewModel,
                GTK.ChannelOptions.Probes.ProbeGroupRowView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ProbeKFactorViewModel,
                GTK.ChannelOptions.Probes.ProbeKFactorView>();
            // Per-channel setting views. In this run of registrations each view model pairs with
            // the view of the same stem, except ChannelFrequencyCountingRangesViewModel, which
            // maps to FrequencyCountingRangesView without the Channel prefix.
            viewLocator.Register<ViewModels.ChannelOptions.ChannelResEnhanceOptionViewModel,
                GTK.ChannelOptions.ChannelResEnhanceOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelLowPassFilterOptionViewModel,
                GTK.ChannelOptions.ChannelLowPassFilterOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelRangeOptionViewModel,
                GTK.ChannelOptions.ChannelRangeOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelRangeViewModel, GTK.ChannelOptions.ChannelRangeView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelZeroOffsetViewModel,
                GTK.ChannelOptions.ChannelZeroOffsetView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelFrequencyCountingViewModel,
                GTK.ChannelOptions.ChannelFrequencyCountingView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelFrequencyCountingRangesViewModel,
                FrequencyCountingRangesView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelInvertOptionViewModel,
                GTK.ChannelOptions.ChannelInvertOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelBandwidthFilterOptionViewModel,
                GTK.ChannelOptions.ChannelBandwidthFilterOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelCouplingOptionViewModel,
                GTK.ChannelOptions.ChannelCouplingOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelHtPickupProbeModeViewModel,
                GTK.ChannelOptions.ChannelHtPickupProbeModeView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelAnalogOffsetOptionViewModel,
                GTK.ChannelOptions.ChannelAnalogOffsetOptionView>();
            // The Velbebex connect probe option sits among the channel settings here, though both
            // its types live in the Probes namespaces.
            viewLocator.Register<ViewModels.ChannelOptions.Probes.VelbebexConnectProbeOptionViewModel,
                GTK.ChannelOptions.Probes.VelbebexConnectProbeOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelDeskewOptionViewModel,
                GTK.ChannelOptions.ChannelDeskewOptionView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelAccelerometerAxisSelectViewModel,
                GTK.ChannelOptions.ChannelAccelerometerAxisSelectView>();
            // Properties sheet, resolution and timebase toolbars, then the timebase collection,
            // sample, streaming and current-settings views.
            viewLocator.Register<ViewModels.MainWindow.PropertiesSheetViewModel, PropertiesSheetView>();
            viewLocator.Register<ViewModels.Toolbars.ResolutionToolbarViewModel, ResolutionToolbarView>();
            viewLocator.Register<ViewModels.Toolbars.TimebaseToolbarViewModel, GTK.Toolbars.TimebaseToolbarView>();
            viewLocator.Register<ViewModels.Timebase.TimebaseCollectionConfigViewModel,
                TimebaseCollectionConfigView>();
            viewLocator.Register<ViewModels.Timebase.TimebaseSampleConfigViewModel,
                TimebaseSampleConfigView>();
            viewLocator.Register<ViewModels.Timebase.TimebaseStreamingTransitionViewModel,
                GTK.Timebase.TimebaseStreamingTransitionView>();
            viewLocator.Register<ViewModels.Timebase.TimebaseStreamingPreviousBufferModeViewModel,
                GTK.Timebase.TimebaseStreamingPreviousBufferModeView>();
            viewLocator.Register<ViewModels.Timebase.Options.TimebaseCurrentSettingsInfoViewModel,
                TimebaseCurrentSettingsInfoView>();
            // Capture playback and waveform buffer toolbars, and the print caller from the
            // printing dialogs.
            viewLocator.Register<ViewModels.Toolbars.CapturePlaybackToolbarViewModel,
                GTK.Toolbars.CapturePlaybackToolbarView>();
            viewLocator.Register<ViewModels.Toolbars.WaveformBufferToolbarViewModel,
                GTK.Toolbars.WaveformBufferToolbarView>();
            viewLocator.Register<ViewModels.Dialogs.Printing.PrintCallerViewModel,
                GTK.Dialogs.Printing.PrintCallerView>();
            // Trigger section: toolbar plus one view per trigger property. The pulse-source,
            // holdoff and delay on/off view models map to differently named views
            // (PulseSourcePanel, HoldoffPanel, TriggerDelayOffOnView), so searching by the
            // view-model name will not find those widgets.
            viewLocator.Register<ViewModels.Toolbars.TriggerOptionsToolbarViewModel,
                TriggerOptionsToolbarView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerModeViewModel,
                GTK.Triggers.Properties.TriggerModeView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerSegmentsViewModel,
                GTK.Triggers.Properties.TriggerSegmentsView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerThreshold1ViewModel,
                GTK.Triggers.Properties.TriggerThreshold1View>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerThreshold2ViewModel,
                GTK.Triggers.Properties.TriggerThreshold2View>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerPreTriggerViewModel,
                GTK.Triggers.Properties.TriggerPreTriggerView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerHysteresisViewModel,
                GTK.Triggers.Properties.TriggerHysteresisView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerDirectionViewModel,
                GTK.Triggers.Properties.TriggerDirectionView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerPulseTime1ViewModel,
                GTK.Triggers.Properties.TriggerPulseTime1View>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerPulseTime2ViewModel,
                GTK.Triggers.Properties.TriggerPulseTime2View>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerAnalogSourceViewModel,
                GTK.Triggers.Properties.TriggerAnalogSourceView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerPulseSourceViewModel,
                PulseSourcePanel>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerConditionViewModel,
                GTK.Triggers.Properties.TriggerConditionView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerTimeDelayViewModel,
                TriggerTimeDelayView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerTimeDelayValueViewModel,
                GTK.Triggers.Properties.TriggerTimeDelayValueView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerTimeDelayOffOnViewModel,
                TriggerDelayOffOnView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerHoldoffViewModel,
                HoldoffPanel>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerHoldoffValueViewModel,
                GTK.Triggers.Properties.TriggerHoldoffValueView>();
            viewLocator.Register<ViewModels.Triggers.Properties.TriggerHoldoffOffOnViewModel,
                TriggerHoldoffOffOnView>();
            // Digital trigger views: toggle and entry lists, each with its own item view for the
            // rows it contains.
            viewLocator.Register<ViewModels.Triggers.Properties.DigitalTrigger.DigitalTriggerViewModel,
                GTK.Triggers.Properties.DigitalTrigger.DigitalTriggerView>();
            viewLocator.Register<ViewModels.Triggers.Properties.DigitalTrigger.DigitalTriggerToggleViewModel,
                GTK.Triggers.Properties.DigitalTrigger.DigitalTriggerToggleView>();
            viewLocator.Register<ViewModels.Triggers.Properties.DigitalTrigger.DigitalTriggerToggleItemViewModel,
                DigitalTriggerToggleItemView>();
            viewLocator.Register<ViewModels.Triggers.Properties.DigitalTrigger.DigitalTriggerEntryViewModel,
                GTK.Triggers.Properties.DigitalTrigger.DigitalTriggerEntryView>();
            viewLocator.Register<ViewModels.Triggers.Properties.DigitalTrigger.DigitalTriggerEntryItemViewModel,
                GTK.Triggers.Properties.DigitalTrigger.DigitalTriggerEntryItemView>();
            // Logic trigger views. TriggerLogicGateViewModel maps to LogicTriggerGateView, the one
            // pair in this block whose words come in a different order.
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.TriggerLogicGateViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerGateView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerHysteresisViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerHysteresisView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerSourcesViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerSourcesView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerSourceItemViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerSourceItemView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerIncludedSourcesViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerIncludedSourcesView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerThresholdModeViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerThresholdModeView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerThreshold1ViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerThreshold1View>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerThreshold2ViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerThreshold2View>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerDirectionViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerDirectionView>();
            viewLocator.Register<ViewModels.Triggers.Properties.LogicTrigger.LogicTriggerDirectionItemViewModel,
                GTK.Triggers.Properties.LogicTrigger.LogicTriggerDirectionItemView>();
            // Favourites tray, then one toolbar view per MoreTools tool; the same tools reappear
            // below as options-panel tool views and tools-panel views.
            // ResetConfigurationToolbarViewModel maps to the shorter ResetConfigToolbarView.
            viewLocator.Register<ViewModels.Toolbars.FavouritesToolbarTrayViewModel,
                GTK.Toolbars.FavouritesToolbarTrayView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.AboutToolbarViewModel,
                GTK.MoreTools.AboutToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ActionsToolbarViewModel,
                GTK.MoreTools.ActionsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SaveDialogToolbarViewModel,
                GTK.MoreTools.SaveDialogToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.OpenDialogToolbarViewModel,
                GTK.MoreTools.OpenDialogToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.GuidedTestsToolbarViewModel,
                GTK.MoreTools.GuidedTestsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.PrintToolbarViewModel, GTK.MoreTools.PrintToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.CopyAsTextToolbarViewModel,
                GTK.MoreTools.CopyAsTextToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.CopyAsImageToolbarViewModel,
                GTK.MoreTools.CopyAsImageToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ConnectDeviceToolbarViewModel,
                GTK.MoreTools.ConnectDeviceToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.NotesToolbarViewModel, GTK.MoreTools.NotesToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ConnectDetectToolbarViewModel,
                GTK.MoreTools.ConnectDetectToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.HelpToolbarViewModel, GTK.MoreTools.HelpToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SendFeedbackToolbarViewModel,
                GTK.MoreTools.SendFeedbackToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SettingsToolbarViewModel,
                GTK.MoreTools.SettingsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.WaveformLibraryToolbarViewModel,
                GTK.MoreTools.WaveformLibraryToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.AutoSetupToolbarViewModel,
                GTK.MoreTools.AutoSetupToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.MathChannelsToolbarViewModel,
                GTK.MoreTools.MathChannelsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.MeasurementsToolbarViewModel,
                GTK.MoreTools.MeasurementsToolbarView>();
            // MeasurementAddViewModel sits among the toolbar entries but maps to
            // MeasurementAddTile and comes from the Measurements namespace.
            viewLocator.Register<ViewModels.Measurements.MeasurementAddViewModel,
                MeasurementAddTile>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ViewportsToolbarViewModel,
                GTK.MoreTools.ViewportsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.RulersToolbarViewModel,
                GTK.MoreTools.RulersToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ChannelLabelsToolbarViewModel,
                GTK.MoreTools.ChannelLabelsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.VehicleDetailsToolbarViewModel,
                GTK.MoreTools.VehicleDetailsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.FullscreenModeToolbarViewModel,
                GTK.MoreTools.FullscreenModeToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ReferenceWaveformToolbarViewModel,
                GTK.MoreTools.ReferenceWaveformToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.ResetConfigurationToolbarViewModel,
                GTK.MoreTools.ResetConfigToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.MasksToolbarViewModel,
                GTK.MoreTools.MasksToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SerialDecodingToolbarViewModel,
                GTK.MoreTools.SerialDecodingToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.MoreToolsToolbarViewModel, GTK.MoreTools.MoreToolsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.WaveformManagerToolbarViewModel,
                GTK.MoreTools.WaveformManagerToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SetupWizardToolbarViewModel,
                GTK.MoreTools.SetupWizardToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.SetupByChannelLabelToolbarViewModel,
                GTK.MoreTools.SetupByChannelLabelToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.Toolbar.DefaultSetupToolbarViewModel,
                GTK.MoreTools.DefaultSetupToolbarView>();

            // Options-panel view for each tool. Several map to views without the OptionsToolView
            // suffix: SerialDecodingTool, SettingsTool, WaveformLibraryTool, ViewportsTool,
            // VehicleDetailsTool, WaveformManagerTool and SetupWizardTool.
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.AboutToolViewModel, AboutOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ActionsToolViewModel, ActionsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.AutoSetupToolViewModel, AutoSetupOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ConnectDeviceToolViewModel,
                ConnectDeviceOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.CopyAsImageToolViewModel,
                CopyAsImageOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.CopyAsTextToolViewModel, CopyAsTextOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.GuidedTestsToolViewModel, GuidedTestsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.HelpToolViewModel, HelpOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.MasksToolViewModel, MasksOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.MathChannelsToolViewModel,
                MathChannelsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.MeasurementsToolViewModel,
                MeasurementsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.NotesToolViewModel, NotesOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ConnectDetectToolViewModel,
                ConnectDetectOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.OpenFileToolViewModel, OpenFileOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.PrintToolViewModel, PrintOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ReferenceWaveformsToolViewModel,
                ReferenceWaveformsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ResetConfigurationToolViewModel,
                ResetConfigurationOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.SaveFileToolViewModel, SaveFileOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.SendFeedbackToolViewModel, SendFeedbackOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.SerialDecodingToolViewModel,
                SerialDecodingTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.SettingsToolViewModel, SettingsTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.WaveformLibraryToolViewModel,
                WaveformLibraryTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ViewportsToolViewModel, ViewportsTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.RulersToolViewModel, RulersOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.ChannelLabelsToolViewModel,
                ChannelLabelsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.VehicleDetailsToolViewModel,
                VehicleDetailsTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.FullscreenModeToolViewModel,
                FullscreenModeOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.WaveformManagerToolViewModel,
                WaveformManagerTool>();
            // AnnotationsToolViewModel has an options-panel view here and a tools-panel view
            // below, but no entry in the toolbar list above.
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.AnnotationsToolViewModel, AnnotationsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.SetupWizardToolViewModel, SetupWizardTool>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.DefaultSetupToolViewModel, DefaultSetupOptionsToolView>();

            // The tools panel itself and the MoreTools group containers that hold the per-tool
            // entries.
            viewLocator.Register<ViewModels.Toolbars.ToolsPanelViewModel, GTK.Toolbars.ToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.MoreToolsToolsPanelViewModel,
                GTK.MoreTools.ToolsPanel.MoreToolsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.MoreToolsGroupViewModel,
                GTK.MoreTools.MoreToolsGroupView>();

            // Tools-panel view for each tool: the same 31 tools in the same order as the
            // options-panel list above, each pairing a ToolsPanelViewModel with the ToolsPanelView
            // of the same stem.
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.AboutToolsPanelViewModel,
                AboutToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ActionsToolsPanelViewModel,
                ActionsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.AutoSetupToolsPanelViewModel,
                AutoSetupToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ConnectDeviceToolsPanelViewModel,
                ConnectDeviceToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.CopyAsImageToolsPanelViewModel,
                CopyAsImageToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.CopyAsTextToolsPanelViewModel,
                CopyAsTextToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.GuidedTestsToolsPanelViewModel,
                GuidedTestsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.HelpToolsPanelViewModel,
                HelpToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.MasksToolsPanelViewModel,
                MasksToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.MathChannelsToolsPanelViewModel,
                MathChannelsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.MeasurementsToolsPanelViewModel,
                MeasurementsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.NotesToolsPanelViewModel,
                NotesToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ConnectDetectToolsPanelViewModel,
                ConnectDetectToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.OpenFileToolsPanelViewModel,
                OpenFileToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.PrintToolsPanelViewModel,
                PrintToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ReferenceWaveformsToolsPanelViewModel,
                ReferenceWaveformsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ResetConfigurationToolsPanelViewModel,
                ResetConfigurationToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.SaveFileToolsPanelViewModel,
                SaveFileToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.SendFeedbackToolsPanelViewModel,
                SendFeedbackToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.SerialDecodingToolsPanelViewModel,
                SerialDecodingToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.SettingsToolsPanelViewModel,
                SettingsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.WaveformLibraryToolsPanelViewModel,
                WaveformLibraryToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ViewportsToolsPanelViewModel,
                ViewportsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.RulersToolsPanelViewModel,
                RulersToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.ChannelLabelsToolsPanelViewModel,
                ChannelLabelsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.VehicleDetailsToolsPanelViewModel,
                VehicleDetailsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.FullscreenModeToolsPanelViewModel,
                FullscreenModeToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.WaveformManagerToolsPanelViewModel,
                WaveformManagerToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.AnnotationsToolsPanelViewModel,
                AnnotationsToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.SetupWizardToolsPanelViewModel,
                SetupWizardToolsPanelView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.DefaultSetupToolsPanelViewModel,
                DefaultSetupToolsPanelView>();

            // Measurement grid and lozenges; the main grid view model maps to
            // MeasurementLozengePanel rather than to a grid-named view.
            viewLocator.Register<ViewModels.Measurements.MeasurementMainGridViewModel,
                MeasurementLozengePanel>();
            viewLocator.Register<ViewModels.Measurements.MeasurementLozengeViewModel,
                GTK.Measurements.MeasurementLozengeView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettingsViewModel,
                GTK.Measurements.MeasurementEditSettingsView>();

            // Failure-limit views live under the GTK FailureLimits namespace, not under
            // Measurements like their view models.
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettings.FailureLimits.FailureLimitsViewModel,
                GTK.FailureLimits.FailureLimitsView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettings.FailureLimits.LowerLimitsViewModel,
                GTK.FailureLimits.LowerLimitsView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettings.FailureLimits.UpperLimitsViewModel,
                GTK.FailureLimits.UpperLimitsView>();

            // Measurement logging: enabled switch, time limit and capture limit views.
            viewLocator.Register<ViewModels.Measurements.MeasurementLoggingEnabledViewModel,
                GTK.Measurements.MeasurementLoggingEnabledView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementLoggingTimeLimitViewModel,
                GTK.Measurements.MeasurementLoggingTimeLimitView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementLoggingCaptureLimitViewModel,
                GTK.Measurements.MeasurementLoggingCaptureLimitView>();

            // Indicators, global settings and logging file path views, then the dialog used to
            // pick that file path.
            viewLocator.Register<ViewModels.Measurements.MeasurementsIndicatorsEnabledViewModel,
                MeasurementsIndicatorsView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementsGlobalSettingsViewModel,
                MeasurementsGlobalSettingsView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementLoggingFilePathViewModel,
                GTK.Measurements.MeasurementLoggingFilePathView>();

            viewLocator.Register<ViewModels.Dialogs.File.MeasurementsLoggingFilePathDialogViewModel,
                MeasurementsLoggingFileDialog>();


            // Reference waveform group, single waveform, add and manage sections, and the
            // properties view.
            viewLocator.Register<ViewModels.ReferenceWaveforms.ReferenceWaveformGroupViewModel,
                GTK.ReferenceWaveforms.ReferenceWaveformGroupView>();
            viewLocator.Register<ViewModels.ReferenceWaveforms.ReferenceWaveformViewModel,
                GTK.ReferenceWaveforms.ReferenceWaveformView>();
            viewLocator.Register<ViewModels.ReferenceWaveforms.ReferenceWaveformAddSectionViewModel,
                GTK.ReferenceWaveforms.ReferenceWaveformAddSectionView>();
            viewLocator.Register<ViewModels.ReferenceWaveforms.ReferenceWaveformManageSectionViewModel,
                GTK.ReferenceWaveforms.ReferenceWaveformManageSectionView>();
            viewLocator.Register<ViewModels.ReferenceWaveforms.ReferenceWaveformPropertiesViewModel,
                ReferenceWaveformPropertiesView>();

            // Maths channel group and formula editor pieces; EmptyInsertableItemViewModel has its
            // own entry, with EmptyInsertableItemView, separate from InsertableItemViewModel.
            viewLocator.Register<ViewModels.MathsChannels.MathsChannelGroupViewModel,
                GTK.MathsChannel.MathsChannelGroupView>();
            viewLocator.Register<ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.SectionsContainerViewModel,
                InsertItemsSectionsView>();
            viewLocator.Register<ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertableItemRowViewModel,
                InsertableItemsGrid>();
            viewLocator.Register<ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.InsertableItemViewModel,
                InsertableItemView>();
            viewLocator.Register<ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections.InsertSectionViewModel,
                InsertSectionView>();
            viewLocator.Register<
                ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems.EmptyInsertableItemViewModel,
                EmptyInsertableItemView>();
            // Validating tabs of the maths channel editor: formula, details and range, the range
            // going to MathsChannelRangeEditor.
            viewLocator.Register<ViewModels.MathsChannels.ValidatingTabs.MathsChannelFormulaViewModel,
                FormulaView>();
            viewLocator.Register<ViewModels.MathsChannels.ValidatingTabs.MathsChannelDetailsViewModel,
                GTK.MathsChannel.ValidatingTabs.MathsChannelDetailsView>();
            viewLocator.Register<ViewModels.MathsChannels.ValidatingTabs.MathsChannelRangeViewModel,
                MathsChannelRangeEditor>();

            // Probe validating tabs: details, scaling (equation and table), units and unit source
            // buttons, options with the software filter selection and its items, and ranges.
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.ProbeDetailsViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Details.ProbeDetailsView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeScalingViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbeScalingView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingEquationViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingEquationView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingTableViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Scaling.ProbesScalingTableView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.ProbeDetailsUnitsViewModel,
                ProbeUnitsView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Details.UnitSourceItemViewModel,
                UnitSourceButton>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsLowCutoffFrequencyViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsLowCutoffFrequencyView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.SoftwareFilterSelectionOptionViewModel,
                SoftwareFilterSelectionView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Options.ProbeOptionsView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.ProbeRangesViewModel,
                GTK.ChannelOptions.Probes.ValidatingTabs.Ranges.ProbeRangesView>();
            viewLocator.Register<ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.SoftwareFilterSelectionItemViewModel,
                SoftwareFilterItemView>();

            // Horizontal and vertical ruler views.
            viewLocator.Register<ViewModels.Rulers.HorizontalRulerEnabledViewModel,
                GTK.Rulers.HorizontalRulerEnabledView>();
            viewLocator.Register<ViewModels.Rulers.Vertical.VerticalRulerItemViewModel,
                GTK.Rulers.Vertical.VerticalRulerItemView>();
            viewLocator.Register<ViewModels.Rulers.Vertical.VerticalRulersViewModel,
                GTK.Rulers.Vertical.VerticalRulersView>();

            // Phase rulers. PhaseRulersCustomOptionsViewModel maps to PhaseRulersCustomOptionView
            // (singular), and PhaseRulersUnitOptionViewModel below maps to
            // PhaseRulersUnitsOptionView (plural), so exact-name searches miss these pairs.
            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersViewModel,
                GTK.Rulers.Phase.PhaseRulersView>();
            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersEnabledOptionViewModel,
                GTK.Rulers.Phase.PhaseRulersEnabledOptionView>();
            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersCustomOptionsViewModel,
                GTK.Rulers.Phase.PhaseRulersCustomOptionView>();
            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersBoundaryModeOptionViewModel,
                GTK.Rulers.Phase.PhaseRulersBoundaryModeOptionView>();

            viewLocator.Register<ViewModels.Rulers.Phase.Custom.PhaseRulersLowerOptionViewModel,
                GTK.Rulers.Phase.Custom.PhaseRulersLowerOptionView>();
            viewLocator.Register<ViewModels.Rulers.Phase.Custom.PhaseRulersUpperOptionViewModel,
                GTK.Rulers.Phase.Custom.PhaseRulersUpperOptionView>();
            viewLocator.Register<ViewModels.Rulers.Phase.Custom.PhaseRulersUnitOptionViewModel,
                GTK.Rulers.Phase.Custom.PhaseRulersUnitsOptionView>();

            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersPartitionsOptionViewModel,
                GTK.Rulers.Phase.PhaseRulersPartitionsOptionView>();
            viewLocator.Register<ViewModels.Rulers.Phase.PhaseRulersWrapOptionViewModel,
                GTK.Rulers.Phase.PhaseRulersWrapOptionView>();

            // DeepMeasure's toolbar, options-panel tool and tools-panel entries are registered
            // here with the rest of its views, not in the three per-tool lists above.
            viewLocator.Register<ViewModels.MoreTools.Toolbar.DeepMeasureToolbarViewModel,
                GTK.MoreTools.DeepMeasureToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.DeepMeasureToolViewModel,
                DeepMeasureOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.DeepMeasureToolsPanelViewModel,
                DeepMeasureToolsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.DeepMeasureOptionsPanelViewModel,
                DeepMeasureOptionsPanelView>();
            viewLocator.Register<ViewModels.DeepMeasure.DeepMeasureEnabledOptionViewModel,
                GTK.DeepMeasure.DeepMeasureEnabledOptionView>();
            viewLocator.Register<ViewModels.DeepMeasure.CycleDecoderInputViewModel,
                GTK.DeepMeasure.CycleDecoderInputView>();
            viewLocator.Register<ViewModels.DeepMeasure.BetweenTimeRulersOptionViewModel,
                GTK.DeepMeasure.BetweenTimeRulersOptionView>();
            viewLocator.Register<ViewModels.DeepMeasure.DeepMeasureGroupViewModel,
                GTK.DeepMeasure.DeepMeasureGroupView>();

            // Serial decoding wizard pages: decoder selection, configuration and display.
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Decoders.SerialDecodingDecodersViewModel,
                GTK.SerialDecoding.Wizard.Decoders.SerialDecodingDecodersView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Configuration.SerialDecodingConfigurationViewModel,
                GTK.SerialDecoding.Wizard.Configuration.SerialDecodingConfigurationView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.SerialDecodingDisplayViewModel,
                GTK.SerialDecoding.Wizard.Display.SerialDecodingDisplayView>();

            // Decoding table and its controls. The font-size, filter-operator and filter-column
            // view models map to general widgets (FontSizeSelector, SensitiveListBox,
            // SerialDecodingColumnListBox) instead of views named after them.
            viewLocator.Register<ViewModels.SerialDecoding.Table.SerialDecodingTableViewModel,
                SerialDecodingTableView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldsViewModel,
                GTK.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldsView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldItemViewModel,
                GTK.SerialDecoding.Table.Controls.Fields.SerialDecodingFieldItemView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.SerialDecodingTableFontSizeViewModel,
                FontSizeSelector>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.SerialDecodingTableSearchViewModel,
                GTK.SerialDecoding.Table.Controls.SerialDecodingTableSearchView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupViewModel,
                GTK.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemViewModel,
                GTK.SerialDecoding.Table.Controls.Lookup.SerialDecodingLookupItemView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingFilterAddViewModel,
                SerialDecodingFilterAddView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Filter.Setup.SerialDecodingFilterSetupViewModel,
                GTK.SerialDecoding.Table.Controls.Filter.Setup.SerialDecodingFilterSetupView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options.SerialDecodingFilterOperatorViewModel,
                SensitiveListBox>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options.SerialDecodingFilterQueryViewModel,
                SerialDecodingQueryView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options.SerialDecodingFilterColumnViewModel,
                SerialDecodingColumnListBox>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingFilterCollectionViewModel,
                GTK.SerialDecoding.Table.Controls.Filter.SerialDecodingFilterCollectionView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.Filter.SerialDecodingFilterItemViewModel,
                GTK.SerialDecoding.Table.Controls.Filter.SerialDecodingFilterItemView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.SerialDecodingTableSearchColumnViewModel,
                GTK.SerialDecoding.Table.Controls.SerialDecodingTableSearchColumnView>();

            // Decoder choice buttons and data sources. CycleIsoDecoderInputViewModel reuses
            // EdgeDecoderInputView, the same view as EdgeDecoderInputViewModel, so both inputs
            // share one widget type.
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Decoders.SerialDecoderChoiceViewModel,
                SerialDecoderChoiceButton>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Configuration.DataSource.AnalogDecoderInputViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.AnalogDecoderInputView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Configuration.DataSource.CycleIsoDecoderInputViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputCollectionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputCollectionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputCollectionItemViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.EdgeDecoderInputCollectionItemView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.SerialDecodingNameOptionViewModel,
                GTK.SerialDecoding.Wizard.Display.SerialDecodingNameOptionView>();
            // One advanced-option view per value kind: bool, placeholder, short and long enum,
            // integer, float, baud rate, integer presets and characters, plus the item wrapper
            // that holds them.
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.BoolAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.BoolAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.PlaceholderAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.PlaceholderAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.DataSource.SerialDecodingDataSourceItemViewModel,
                GTK.SerialDecoding.Wizard.Configuration.DataSource.SerialDecodingDataSourceItemView>();
            viewLocator.Register<
                    ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.ShortEnumAdvancedOptionViewModel,
                    ShortEnumAdvancedOptionView>();
            viewLocator.Register<
                    ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.LongEnumAdvancedOptionViewModel,
                    LongEnumAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.LongEnumAutoCompleteListBoxViewModel,
                LongEnumAutoCompleteListBox>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.IntegerAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.IntegerAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.FloatAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.FloatAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.BaudRateAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.BaudRateAdvancedOptionView>();
            viewLocator.Register<
                    ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.IntPresetsAdvancedOptionViewModel,
                    GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.IntPresetsAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.CharactersAdvancedOptionViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.CharactersAdvancedOptionView>();
            viewLocator.Register<
                ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel,
                GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemView>();
            // Display page options: time rulers, graph and table packet formats, table contents.
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.SerialDecodingTimeRulersViewModel,
                GTK.SerialDecoding.Wizard.Display.SerialDecodingTimeRulersView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.GraphPacketDisplayFormatViewModel,
                GTK.SerialDecoding.Wizard.Display.GraphPacketDisplayFormatView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.TablePacketDisplayFormatViewModel,
                GTK.SerialDecoding.Wizard.Display.TablePacketDisplayFormatView>();
            viewLocator.Register<ViewModels.SerialDecoding.Wizard.Display.SerialDecodingTableContentsViewModel,
                GTK.SerialDecoding.Wizard.Display.SerialDecodingTableContentsView>();

            // Decoder group and the export-data button.
            viewLocator.Register<ViewModels.SerialDecoding.SerialDecoderGroupViewModel,
                GTK.SerialDecoding.SerialDecoderGroupView>();
            viewLocator.Register<ViewModels.SerialDecoding.Table.Controls.SerialDecodingExportDataViewModel,
                ExportDataButton>();

            // Settings panel tabs; ShadowCalibrationViewModel also lives in Settings and maps to
            // the GTK ShadowCalibrationView.
            viewLocator.Register<ViewModels.OptionsPanel.SettingsOptionPanelViewModel,
                SettingsOptionPanelView>();
            viewLocator.Register<ViewModels.Settings.SettingsLanguageViewModel,
                LanguageSettingsView>();
            viewLocator.Register<ViewModels.Settings.SettingsPreferencesViewModel,
                PreferencesView>();
            viewLocator.Register<ViewModels.Settings.SettingsCalibrationTabViewModel,
                CalibrationTabView>();
            viewLocator.Register<ViewModels.Settings.SettingsThemeViewModel,
                GTK.Settings.SettingsThemeView>();
            viewLocator.Register<ViewModels.Settings.SettingsLineThicknessViewModel,
                GTK.Settings.SettingsLineThicknessView>();
            viewLocator.Register<ViewModels.Settings.SettingsUsageStatisticsViewModel,
                UsageStatisticsView>();
            viewLocator.Register<ViewModels.Settings.SettingsMeasurementSystemViewModel,
                MeasurementSystemView>();
            viewLocator.Register<ViewModels.Settings.ShadowCalibrationViewModel,
                GTK.Settings.ShadowCalibrationView>();
            viewLocator.Register<ViewModels.Settings.PanelLayoutViewModel,
                PanelLayoutPanel>();
            viewLocator.Register<ViewModels.Settings.PanelBehaviourViewModel,
                PanelBehaviourPanel>();

            // Dialogs. FolderBrowserDialogViewModel maps to FolderDialog while
            // FolderDialogViewModelBase maps to DirectoryDialogView; both entries are registered,
            // so each type has its own view.
            viewLocator.Register<ViewModels.Dialogs.AboutBoxViewModel,
                AboutBoxView>();
            viewLocator.Register<ViewModels.Dialogs.DeviceSelectionViewModel,
                GTK.Dialogs.DeviceSelectionView>();
            viewLocator.Register<ViewModels.Dialogs.File.FolderBrowserDialogViewModel,
                FolderDialog>();
            viewLocator.Register<ViewModels.Dialogs.File.FolderDialogViewModelBase,
                GTK.Dialogs.FileDialogs.DirectoryDialogView>();
            viewLocator.Register<ViewModels.Dialogs.UsageStatisticsNotificationViewModel,
                GTK.Dialogs.UsageStatisticsNotificationView>();
            viewLocator.Register<ViewModels.Dialogs.DeviceItemViewModel,
                GTK.Dialogs.DeviceItemView>();
            // OpenFileDialogBase and SaveFileDialog serve here as views and were also registered
            // in the container against IOpenFileDialog and ISaveFileDialog in RegisterViewModels.
            viewLocator.Register<ViewModels.Dialogs.File.OpenDialogViewModel,
                OpenFileDialogBase>();
            viewLocator.Register<ViewModels.Dialogs.File.SaveDialogViewModel,
                SaveFileDialog>();
            viewLocator.Register<ViewModels.Dialogs.File.SaveFileActionDialogViewModel,
                SaveFileActionDialog>();
            // ExportDecoderActionDialogViewModel maps to the shared GenericSaveFileDialog rather
            // than to a dedicated view.
            viewLocator.Register<ViewModels.Dialogs.File.ExportDecoderActionDialogViewModel,
                GenericSaveFileDialog>();
            viewLocator.Register<ViewModels.Dialogs.MessageViewModel,
                GTK.Dialogs.MessageView>();
            viewLocator.Register<ViewModels.Dialogs.ChannelSetup.ChannelSetupViewModel,
                ChannelSetupDialog>();
            viewLocator.Register<ViewModels.Dialogs.ChannelSetup.ChannelItemViewModel,
                GTK.Dialogs.ChannelItemView>();
            viewLocator.Register<ViewModels.Settings.SettingsStartUpSettingsViewModel,
                GTK.Settings.SettingsStartUpSettingsView>();
            viewLocator.Register<ViewModels.Dialogs.DeviceLostViewModel,
                GTK.Dialogs.DeviceLostView>();
            viewLocator.Register<ViewModels.Dialogs.ProgressViewModel,
                GTK.Dialogs.ProgressView>();
            viewLocator.Register<ViewModels.Dialogs.SpinnerViewModel,
                GTK.Dialogs.SpinnerView>();
            viewLocator.Register<ViewModels.Dialogs.ConfirmationViewModel,
                ConfirmationDialog>();
            viewLocator.Register<ViewModels.Dialogs.ContinueViewModel,
                GTK.Dialogs.ContinueView>();
            viewLocator.Register<ViewModels.Dialogs.PowerIssuesViewModel,
                PowerIssuesView>();

            // Probe mismatch dialog and one item view per mismatched probe.
            viewLocator.Register<ViewModels.Dialogs.ProbeMismatch.ProbeMismatchDialogViewModel,
                GTK.Dialogs.ProbeMismatch.ProbeMismatchDialogView>();
            viewLocator.Register<ViewModels.Dialogs.ProbeMismatch.ProbeMismatchItemViewModel,
                GTK.Dialogs.ProbeMismatch.ProbeMismatchItemView>();

            // Recent files dialog, its item rows, and the select-file open dialog.
            viewLocator.Register<ViewModels.Dialogs.File.RecentFiles.RecentFilesDialogViewModel,
                RecentFilesDialogView>();
            viewLocator.Register<ViewModels.Dialogs.File.RecentFiles.RecentFileItemViewModel,
                GTK.Dialogs.RecentFiles.RecentFileItemView>();
            viewLocator.Register<ViewModels.Dialogs.File.SelectFileOpenDialogViewModel,
                SelectFileOpenDialog>();

            // Closed generic view models are registered one type argument at a time; ScpFile and
            // TplFile are the only arguments listed here, each paired with SelectFileSaveDialog
            // closed over the same type.
            viewLocator.Register<ViewModels.Dialogs.File.SelectFileSaveDialogViewModel<FileTypes.ScpFile>,
                    SelectFileSaveDialog<FileTypes.ScpFile>>();
            viewLocator.Register<ViewModels.Dialogs.File.SelectFileSaveDialogViewModel<FileTypes.TplFile>,
                    SelectFileSaveDialog<FileTypes.TplFile>>();
            // Export, template and mask file dialogs, each mapped to a dialog class named after
            // it.
            viewLocator.Register<ViewModels.Dialogs.File.ExportFileDialogViewModel,
                ExportFileDialog>();
            viewLocator.Register<ViewModels.Dialogs.File.OpenTemplateFileDialogViewModel,
                OpenTemplateFileDialog>();
            viewLocator.Register<ViewModels.Dialogs.File.OpenMaskFileDialogViewModel,
                OpenMaskFileDialog>();

            // Validation confirmation dialog and the view for each of its sub-errors.
            viewLocator.Register<ViewModels.Dialogs.ValidationConfirmationViewModel,
                GTK.Dialogs.ValidationConfirmationView>();
            viewLocator.Register<ViewModels.Dialogs.ValidationConfirmationSubErrorViewModel,
                GTK.Dialogs.ValidationConfirmationSubErrorView>();

            // Setup wizard dialog, test selection, channel settings (reached through GTK.Views
            // rather than GTK.SetupWizard) and warnings.
            viewLocator.Register<ViewModels.SetupWizard.SetupWizardViewModel,
                SetupWizardDialog>();
            viewLocator.Register<ViewModels.SetupWizard.TestSelection.SetupWizardSelectTestViewModel,
                GTK.SetupWizard.TestSelection.SetupWizardSelectTestView>();
            viewLocator.Register<ViewModels.SetupWizard.TestSelection.SetupWizardChannelSettingsViewModel,
                GTK.Views.SetupWizard.SetupWizardChannelSettingsView>();
            viewLocator.Register<ViewModels.SetupWizard.Warnings.SetupWizardWarningsViewModel,
                GTK.SetupWizard.Warnings.SetupWizardWarningsView>();
            // The formula entry box for maths channels is registered among the dialogs, apart from
            // the other formula editor views.
            viewLocator.Register<ViewModels.MathsChannels.FormulaEditor.MathsFormulaEntryViewModel,
                FormulaEntryBox>();

            // Update and feedback dialogs, then the colour picker. ColorViewModel maps to
            // ColorPickerDialog while ColorPickerViewModel maps to ColorPickerDialogView; the
            // names cross, so check both lines when editing either.
            viewLocator.Register<ViewModels.Dialogs.UpdateDialogViewModel,
                GTK.Dialogs.UpdateDialogView>();
            viewLocator.Register<ViewModels.Feedback.FeedbackDialogViewModel,
                FeedbackDialog>();
            viewLocator.Register<ViewModels.Dialogs.ColorPicker.ColorViewModel,
                ColorPickerDialog>();
            viewLocator.Register<ViewModels.Dialogs.ColorPicker.ColorPickerViewModel,
                GTK.Dialogs.ColorPickerDialogView>();

            // Tabbed lightbox used by guided flows.
            viewLocator.Register<ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel,
                TabbedLightboxView>();

            // Zero offset confirmation and results dialogs.
            viewLocator.Register<ViewModels.Dialogs.ZeroOffset.ZeroOffsetConfirmationViewModel,
                GTK.Dialogs.ZeroOffset.ZeroOffsetConfirmationView>();
            viewLocator.Register<ViewModels.Dialogs.ZeroOffset.ZeroOffsetResultsViewModel,
                GTK.Dialogs.ZeroOffset.ZeroOffsetResultsView>();

            // Overvoltage reset lightbox and the per-channel trip item view.
            viewLocator.Register<ViewModels.Dialogs.Overvoltage.OvervoltageResetConfirmationViewModel,
                OvervoltageResetLightbox>();

            viewLocator.Register<ViewModels.Dialogs.Overvoltage.ChannelOvervoltageTripItemViewModel,
                OvervoltageTripItemView>();

            // Chooses between two vehicle-details view sets. When GetValue returns anything other
            // than string.Empty, IsEnabled decides, with false as its second argument; when it
            // returns exactly string.Empty, AppFeatures.FeatureSupported decides instead. Example:
            // GetValue returning "on" sends the decision to IsEnabled; a null return is not equal
            // to string.Empty, so it also takes the IsEnabled branch.
            if (FeatureFlag.GetValue("ExpandedVehicleDetailsEnabled") != string.Empty
                    ? FeatureFlag.IsEnabled("ExpandedVehicleDetailsEnabled", false)
                    : AppFeatures.FeatureSupported("ExpandedVehicleDetailsEnabled", false))
            {
                // Extended vehicle-details views: common, vehicle-type and power-train details,
                // recent vehicles, save step, properties and the mileage, power, hours and battery
                // fields.
                viewLocator.Register<ViewModels.VehicleDetails.ExtendedVehicleDetailsViewModel,
                    GTK.VehicleDetails.ExtendedVehicleDetailsView>();
                viewLocator.Register<ViewModels.VehicleDetails.CommonDetailsViewModel,
                    GTK.VehicleDetails.CommonDetailsView>();
                viewLocator.Register<ViewModels.VehicleDetails.VehicleTypeDetailsViewModel,
                    GTK.VehicleDetails.VehicleTypeDetailsView>();
                viewLocator.Register<ViewModels.VehicleDetails.RecentVehiclesViewModel,
                    RecentVehiclesPanel>();
                viewLocator.Register<ViewModels.VehicleDetails.PowerTrainDetailsViewModel,
                    GTK.VehicleDetails.PowerTrainDetailsView>();
                viewLocator.Register<ViewModels.SaveFileProcess.SaveVehicleDetailsViewModel,
                    GTK.SaveFileProcess.SaveVehicleDetailsView>();
                viewLocator.Register<ViewModels.VehicleDetails.ExtendedVehicleDetailsPropertiesViewModel,
                    GTK.VehicleDetails.ExtendedVehicleDetailsPropertiesView>();
                viewLocator.Register<ViewModels.VehicleDetails.MileageViewModel,
                    GTK.VehicleDetails.MileageView>();
                viewLocator.Register<ViewModels.VehicleDetails.TotalPowerViewModel,
                    GTK.VehicleDetails.TotalPowerView>();
                viewLocator.Register<ViewModels.VehicleDetails.HoursViewModel,
                    GTK.VehicleDetails.HoursView>();
                viewLocator.Register<ViewModels.VehicleDetails.BatteryCapacityViewModel,
                    ViewModels.VehicleDetails.BatteryCapacityView>();
                viewLocator.Register<ViewModels.VehicleDetails.BatteryVoltageViewModel,
                    BatteryVoltageEntryBox>();
            }
            else
            {
                // Only one of the two sets is registered in a run: with the flag on,
                // VehicleDetailsViewModel gets no entry from this method, and with it off, none of
                // the extended view models do.
                viewLocator.Register<ViewModels.VehicleDetails.VehicleDetailsViewModel,
                    GTK.VehicleDetails.VehicleDetailsView>();
            }

            // Channel options panel and its vertical, probes, DSP and display tabs, each tab going
            // to a panel class.
            viewLocator.Register<ViewModels.OptionsPanel.ChannelOptionsPanelViewModel,
                ChannelOptionsPanelView>();
            viewLocator.Register<ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelVerticalTabViewModel,
                ChannelOptionsPanel>();
            viewLocator.Register<ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelProbesTabViewModel,
                ChannelProbesPanel>();
            viewLocator.Register<ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelDspTabViewModel,
                ChannelDspPanel>();
            viewLocator.Register<ViewModels.ChannelOptions.Tabs.ChannelOptionsPanelDisplayTabViewModel,
                ChannelDisplayPanel>();

            // Axis scale tab, channel name and channel colour views.
            viewLocator.Register<ViewModels.ChannelOptions.Tabs.AxisScaleDisplayTabViewModel,
                    GTK.ChannelOptions.AxisScaleDisplayTabView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelNameViewModel,
                GTK.ChannelOptions.ChannelNameView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelColourViewModel,
                    GTK.ChannelOptions.ChannelColourView>();

            // Measurements options panel, measurement selection and export configuration.
            viewLocator.Register<ViewModels.OptionsPanel.MeasurementsOptionsPanelViewModel,
                MeasurementsOptionsPanelView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementsSelectionViewModel,
                GTK.Measurements.MeasurementsSelectionView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementsExportConfigurationViewModel,
                GTK.Measurements.MeasurementsExportConfigurationView>();

            // Options panel container and the per-area panels. MathChannelCollectionsViewModel
            // maps to MathLibraryOptionsPanelView2 while MathLibraryOptionsPanelViewModel maps to
            // MathLibraryOptionsPanelView, so these are two separate widgets.
            viewLocator.Register<ViewModels.OptionsPanel.MoreToolsOptionsPanelViewModel,
                MoreToolsOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.OptionsPanelViewModel,
                OptionsPanelContainer>();
            viewLocator.Register<ViewModels.OptionsPanel.ReferenceWaveformOptionsPanelViewModel,
                ReferenceWaveformOptionsPanelView>();
            viewLocator.Register<ViewModels.MathsChannels.MathChannelCollectionsViewModel,
                MathLibraryOptionsPanelView2>();
            viewLocator.Register<ViewModels.OptionsPanel.TimebaseOptionsPanelViewModel,
                TimebaseOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.TriggerOptionsPanelViewModel,
                TriggerOptionsPanelView>();
            viewLocator.Register<ViewModels.Triggers.TriggerTypeOptionViewModel,
                    TriggerTypeOptionView>();
            viewLocator.Register<ViewModels.Triggers.TriggerTypeSelectionItemViewModel,
                GTK.Triggers.TriggerTypeSelectionItemView>();
            viewLocator.Register<ViewModels.OptionsPanel.ViewportsOptionsPanelViewModel,
                ViewportsOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.RulersOptionsPanelViewModel,
                RulersOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.WaveformNavigatorOptionsPanelViewModel,
                WaveformNavigatorOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.MathLibraryOptionsPanelViewModel,
                MathLibraryOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.DigitalChannelsOptionsPanelViewModel,
                DigitalChannelsOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.DigitalGroupOptionsPanelViewModel,
                DigitalGroupOptionsPanelView>();
            viewLocator.Register<ViewModels.DigitalChannels.Tabs.DigitalGroupChannelTabViewModel,
                GTK.DigitalChannels.Tabs.DigitalGroupChannelTabView>();
            viewLocator.Register<ViewModels.DigitalChannels.Tabs.DigitalGroupDisplayTabViewModel,
                GTK.DigitalChannels.Tabs.DigitalGroupDisplayTabView>();
            viewLocator.Register<ViewModels.OptionsPanel.SignalGeneratorOptionsPanelViewModel,
                SignalGeneratorOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.DemoSignalsOptionsPanelViewModel,
                DemoSignalsOptionsPanelView>();
            viewLocator.Register<ViewModels.OptionsPanel.ActionOptionsPanelViewModel,
                ActionOptionsPanelView>();

            // Trigger options categories: channel, time and horizontal.
            viewLocator.Register<ViewModels.OptionsPanel.TriggerOptionsPanelChannelCategoryViewModel,
                TriggerChannelPanel>();
            viewLocator.Register<ViewModels.OptionsPanel.TriggerOptionsPanelTimeCategoryViewModel,
                TriggerTimeCategoryView>();
            viewLocator.Register<ViewModels.OptionsPanel.TriggerOptionsPanelHorizontalCategoryViewModel,
                TriggerHorizontalPanel>();

            // Waveform navigator thumbnail size, buffer count, thumbnails, filters, timestamps,
            // export and viewer, then the waveform overlay views and capture playback.
            viewLocator.Register<ViewModels.WaveformNavigator.ThumbnailSizeViewModel,
                ThumbnailSizeView>();
            viewLocator.Register<ViewModels.WaveformNavigator.MaxBuffersViewModel,
                MaxBuffersView>();
            viewLocator.Register<ViewModels.WaveformNavigator.WaveformNavigatorThumbnailViewModel,
                GTK.WaveformNavigator.WaveformNavigatorThumbnailView>();
            viewLocator.Register<ViewModels.WaveformNavigator.ThumbnailFilterViewModel,
                ThumbnailFilterView>();
            viewLocator.Register<ViewModels.WaveformNavigator.CaptureTimeVisibilityOptionViewModel,
                GTK.WaveformNavigator.CaptureTimeVisibilityOptionView>();
            viewLocator.Register<ViewModels.WaveformNavigator.TriggerTimestampVisibilityViewModel,
                GTK.WaveformNavigator.TriggerTimestampVisibilityView>();
            viewLocator.Register<ViewModels.WaveformNavigator.ExportTriggerTimestampsViewModel,
                GTK.WaveformNavigator.ExportTriggerTimestampsView>();
            viewLocator.Register<ViewModels.WaveformNavigator.ThumbnailViewerViewModel,
                GTK.WaveformNavigator.ThumbnailViewerView>();
            viewLocator.Register<ViewModels.WaveformOverlay.WaveformOverlayViewModel,
                WaveformOverlayView>();
            viewLocator.Register<ViewModels.WaveformOverlay.WaveformOverlayEnabledViewModel,
                WaveformEnabledView>();
            viewLocator.Register<ViewModels.WaveformOverlay.WaveformOverlayRangeViewModel,
                WaveformRangeView>();
            viewLocator.Register<ViewModels.WaveformNavigator.CapturePlaybackViewModel,
                GTK.WaveformNavigator.CapturePlaybackView>();

            // Notes view, then connect-detect channel grid and its indicators.
            viewLocator.Register<ViewModels.Notes.NotesViewModel,
                NotesView>();

            viewLocator.Register<ViewModels.ConnectDetect.ConnectDetectViewModel,
                ConnectDetectChannelGridView>();
            viewLocator.Register<ViewModels.ConnectDetect.ConnectDetectChannelIndicatorViewModel,
                GTK.ConnectDetect.ConnectDetectChannelIndicatorView>();

            // Viewport grid, splitters and viewports, then each utility viewport as a header/body
            // pair. The body views are not all specific: Notes uses DefaultMemberBodyView,
            // ConnectDetect uses MemberBodyView and the serial decoding table uses
            // BasicMemberBodyView.
            viewLocator.Register<ViewModels.Viewports.MainViewportGrid.MainViewportGridViewModel,
                ViewportGridHost>();
            viewLocator.Register<ViewModels.Viewports.ViewportGridSplitterViewModel,
                GTK.Viewports.Grids.ViewportGridSplitterView>();
            viewLocator.Register<ViewModels.Viewports.ViewportGridViewModel,
                ViewportGridView>();
            viewLocator.Register<ViewModels.Viewports.ViewportViewModel,
                ViewportView>();
            viewLocator.Register<ViewModels.Viewports.GraphMember.GraphMemberHeaderViewModel,
                GraphMemberHeaderView>();
            viewLocator.Register<ViewModels.Viewports.GraphMember.GraphMemberBodyViewModel,
                GraphMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberHeaderViewModel,
                ThumbnailViewerMemberHeader>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.WaveformNavigator.ThumbnailViewerMemberBodyViewModel,
                ThumbnailViewerMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Measurements.MeasurementsMemberHeaderViewModel,
                MeasurementsMemberHeaderView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Measurements.MeasurementsMemberBodyViewModel,
                MeasurementsMemberBodyView>();
            // Views options panel entries: add, layout, axis layout and naming.
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.AddViewsViewModel,
                GTK.Viewports.Views.AddViewsView>();
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.AddViewsItemViewModel,
                GTK.Viewports.Views.AddViewsItemView>();
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.LayoutViewsViewModel,
                GTK.Viewports.Views.LayoutViewsView>();
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.AxisLayoutViewModel,
                GTK.Viewports.Views.AxisLayoutView>();
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.ViewNameViewModel,
                GTK.Viewports.Views.ViewNameView>();
            // View-channel toggles for channels, serial decoding, DeepMeasure, digital and data
            // sources.
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.ViewChannelToggleViewModel,
                GTK.Viewports.ViewChannel.ViewChannelToggleView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.SerialDecodingToggleViewModel,
                GTK.Viewports.ViewChannel.SerialDecodingToggleView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.DeepMeasureToggleViewModel,
                GTK.Viewports.ViewChannel.DeepMeasureToggleView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.DigitalToggleViewModel,
                GTK.Viewports.ViewChannel.DigitalToggleView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.DataSourceToggleItemViewModel,
                GTK.Viewports.ViewChannel.DataSourceToggleItemView>();
            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.ManageGraphViewModel,
                GTK.Viewports.Views.ManageGraphView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Notes.NotesMemberBodyViewModel,
                DefaultMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Notes.NotesMemberHeaderViewModel,
                NotesMemberHeader>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ConnectDetect.ConnectDetectMemberBodyViewModel,
                MemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ConnectDetect.ConnectDetectMemberHeaderViewModel,
                ConnectDetectMemberHeaderView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.UtilityViewportGridViewModel,
                GTK.Viewports.Grids.UtilityViewportGridView>();
            viewLocator.Register<ViewModels.Viewports.MainViewportGrid.MainViewportGridHeaderViewModel,
                MainViewportGridHeaderView>();
            viewLocator.Register<ViewModels.Viewports.MainViewportGrid.MainViewportGridMemberBodyViewModel,
                MainViewportGridMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ChannelLabels.ChannelLabelsMemberBodyViewModel,
                ChannelLabelsMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ChannelLabels.ChannelLabelsMemberHeaderViewModel,
                ChannelLabelsMemberHeaderView>();
            viewLocator.Register<ViewModels.ChannelOptions.ChannelLabelsViewportMemberViewModel,
                GTK.ChannelOptions.ChannelLabelsViewportMemberView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.SerialDecoding.SerialDecodingTableMemberBodyViewModel,
                BasicMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.SerialDecoding.SerialDecodingTableMemberHeaderViewModel,
                SerialDecodingTableMemberHeader>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Awg.AwgMemberBodyViewModel,
                AwgMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Awg.AwgMemberHeaderViewModel,
                AwgMemberHeaderView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Masks.MasksMemberBodyViewModel,
                MasksMemberBodyView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.Masks.MasksMemberHeaderViewModel,
                MasksMemberHeaderView>();
            // Mask lozenges and the x-axis toggle, then the view square of the views options
            // panel.
            viewLocator.Register<ViewModels.Masks.MasksLozengesViewModel,
                GTK.Masks.MasksLozengesView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.XAxisToggleViewModel,
                GTK.Viewports.ViewChannel.XAxisToggleView>();

            viewLocator.Register<ViewModels.Viewports.ViewsOptionsPanel.ViewSquareViewModel,
                GTK.Viewports.Views.ViewSquareView>();

            // Instruments options panel and its selection items.
            viewLocator.Register<ViewModels.OptionsPanel.InstrumentsOptionsPanelViewModel,
                InstrumentsOptionsPanelView>();
            viewLocator.Register<ViewModels.Instruments.InstrumentsSelectionItemViewModel,
                GTK.Instruments.InstrumentsSelectionItemView>();

            // Save-file process and vehicle-details property views. These sit outside the
            // feature-flag block, so they are registered whichever branch ran above.
            viewLocator.Register<ViewModels.SaveFileProcess.SaveFileProcessViewModel,
                GTK.SaveFileProcess.SaveFileProcessView>();
            viewLocator.Register<ViewModels.SaveFileProcess.FileTypeAutoCompleteListBoxViewModel,
                    FileTypeAutoCompleteListBox>();
            viewLocator.Register<ViewModels.VehicleDetails.VehicleDetailsPropertiesViewModel,
                GTK.VehicleDetails.VehicleDetailsPropertiesView>();
            viewLocator.Register<ViewModels.SaveFileProcess.TestAndMeasurementDialogComponentViewModel,
                GTK.SaveFileProcess.TestAndMeasurementDialogComponentView>();
            viewLocator.Register<ViewModels.VehicleDetails.Properties.VehicleDetailsYearViewModel,
                GTK.VehicleDetails.VehicleDetailsYearView>();
            viewLocator.Register<ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityCubicInchesViewModel,
                GTK.VehicleDetails.VehicleDetailsCapacityCubicInchesView>();
            viewLocator.Register<ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityLitresViewModel,
                    CapacityLitresView>();
            viewLocator.Register<ViewModels.VehicleDetails.ConfigurationAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.ConfigurationAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.CylindersAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.CylindersAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.EcuMakeAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.EcuMakeAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.MakesAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.MakesAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.ModelsAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.ModelsAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.RecentVehicleAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.RecentVehicleAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.VehicleDetails.TestConditionsAutoCompleteListBoxViewModel,
                GTK.VehicleDetails.TestConditionsAutoCompleteListBoxView>();

            // Digital channels: port groups, pins with their enabled, label and settings views,
            // groups, thresholds, hysteresis and group creation.
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPortGroupViewModel,
                GTK.DigitalChannels.DigitalPortGroupView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPin.DigitalPinsViewModel,
                GTK.DigitalChannels.DigitalPins.DigitalPinsView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPin.DigitalPinsItemViewModel,
                GTK.DigitalChannels.DigitalPins.DigitalPinsItemView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPin.DigitalPinEnabledViewModel,
                GTK.DigitalChannels.DigitalPins.DigitalPinEnabledView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPin.DigitalPinLabelViewModel,
                GTK.DigitalChannels.DigitalPins.DigitalPinLabelView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPin.DigitalPinSettingsViewModel,
                GTK.DigitalChannels.DigitalPins.DigitalPinSettingsView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalGroupViewModel,
                GTK.DigitalChannels.DigitalGroupView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPortThresholdViewModel,
                    DigitalPortThresholdView>();
            viewLocator.Register<ViewModels.DigitalChannels.DigitalPortHysteresisViewModel,
                GTK.DigitalChannels.DigitalPortHysteresisView>();
            viewLocator.Register<ViewModels.DigitalChannels.CreateDigitalGroupViewModel,
                GTK.DigitalChannels.CreateDigitalGroupView>();
            // Digital group settings views, several of which map to plain widgets (entry, grid,
            // row, toggle button) rather than views named after them.
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupNameViewModel,
                DigitalGroupNameEntry>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupDrawStyleViewModel,
                DigitalGroupDrawStyleGrid>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupNumericFormatViewModel,
                DigitalGroupNumericFormatView>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupShowChannelsViewModel,
                GTK.DigitalChannels.Groups.DigitalGroupShowChannelsView>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupPinsViewModel,
                DigitalGroupPinsGrid>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupPinViewModel,
                DigitalGroupPinRow>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupTogglePinViewModel,
                DigitalGroupToggleButton>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupDeleteViewModel,
                DigitalGroupDeleteView>();
            viewLocator.Register<ViewModels.DigitalChannels.Groups.DigitalGroupEnableViewModel,
                GTK.DigitalChannels.Groups.DigitalGroupEnableView>();
            viewLocator.Register<ViewModels.DigitalChannels.Port.DigitalPortDisplaySizeViewModel,
                GTK.DigitalChannels.DigitalPortDisplaySizeView>();

            // Spectrum options: window function, bin count, axis and bin configuration, y-axis
            // mode and scale, x-axis scale, decades, log units, zoom and current settings.
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumWindowFunctionOptionViewModel,
                SpectrumWindowFunctionOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumBinsNumberOptionViewModel,
                    SpectrumBinsNumberOptionView>();
            viewLocator.Register<ViewModels.Spectrum.SpectrumAxisConfigViewModel,
                    SpectrumAxisConfigView>();
            viewLocator.Register<ViewModels.Spectrum.SpectrumBinsConfigViewModel,
                    SpectrumBinsConfigView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumYAxisDisplayModeOptionViewModel,
                SpectrumYAxisDisplayModeOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumYAxisScaleOptionViewModel,
                SpectrumYAxisScaleOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumXAxisScaleOptionViewModel,
                SpectrumXAxisScaleOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumNumberOfDecadesOptionViewModel,
                SpectrumNumberOfDecadesOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumLogarithmicUnitOptionViewModel,
                SpectrumLogarithmicUnitOptionView>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumDisplayZoomOptionViewModel,
                SpectrumDisplayZoomGrid>();
            viewLocator.Register<ViewModels.Spectrum.Options.SpectrumCurrentSettingsInfoViewModel,
                SpectrumCurrentSettingsInfoGrid>();

            // Spectrum measurement edit views, including harmonic and peak-span controls.
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementEditViewModel,
                GTK.Measurements.MeasurementEditSettings.SpectrumMeasurementEditView>();
            viewLocator.Register<ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementWithRulersEditViewModel,
                SpectrumMeasurementWithRulersEditView>();
            viewLocator.Register<
                ViewModels.Measurements.MeasurementEditSettings.SpectrumMeasurementWithHarmonicsEditViewModel,
                GTK.Measurements.MeasurementEditSettings.SpectrumMeasurementWithHarmonicsEditView>();
            viewLocator.Register<
                ViewModels.Measurements.MeasurementEditSettings.Controls.SpectrumPeakSpanViewModel,
                GTK.Measurements.MeasurementEditSettings.Controls.SpectrumPeakSpanView>();
            viewLocator.Register<
                ViewModels.Measurements.MeasurementEditSettings.Controls.SpectrumHarmonicNoiseFloorViewModel,
                SpectrumHarmonicNoiseFloorView>();
            viewLocator.Register<
                ViewModels.Measurements.MeasurementEditSettings.Controls.SpectrumHighestHarmonicViewModel,
                SpectrumHighestHarmonicView>();
            viewLocator.Register<
                ViewModels.Measurements.MeasurementEditSettings.Controls.SpectrumHarmonicSearchRangeViewModel,
                GTK.Measurements.MeasurementEditSettings.Controls.SpectrumHarmonicSearchRangeView>();

            // Instruments tool entries for the toolbar, options panel and tools panel, registered
            // here rather than in the per-tool lists above.
            viewLocator.Register<ViewModels.MoreTools.Toolbar.InstrumentsToolbarViewModel,
                InstrumentsToolbarView>();
            viewLocator.Register<ViewModels.MoreTools.OptionsPanel.InstrumentsToolViewModel,
                InstrumentsOptionsToolView>();
            viewLocator.Register<ViewModels.MoreTools.ToolsPanel.InstrumentsToolsPanelViewModel,
                InstrumentsToolsPanelView>();
            // Signal generator group and its basic tab controls.
            viewLocator.Register<ViewModels.SignalGenerator.SignalGeneratorGroupViewModel,
                GTK.SignalGenerator.SignalGeneratorGroupView>();

            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorBasicTabViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorBasicTabView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorEnabledViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorEnabledView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorWaveTypeViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorWaveTypeView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorWaveTypeChoiceViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorWaveTypeChoiceView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFrequencyViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFrequencyView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorAmplitudeViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorAmplitudeView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorOffsetViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorOffsetView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFilterEnabledViewModel,
                GTK.SignalGenerator.OptionsPanel.BasicTab.SignalGeneratorFilterEnabledView>();

            // Signal generator sweep tab controls.
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTabViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTabView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepModeViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepModeView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTypeViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTypeView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTypeChoiceViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepTypeChoiceView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepStartFrequencyViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepStartFrequencyView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepStopFrequencyViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepStopFrequencyView>();
            viewLocator
                .Register<ViewModels.SignalGenerator.OptionsPanel.SweepTab
                    .SignalGeneratorSweepFrequencyIncrementViewModel,
                    GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepFrequencyIncrementView>();
            viewLocator.Register<
                ViewModels.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepIncrementTimeIntervalViewModel,
                GTK.SignalGenerator.OptionsPanel.SweepTab.SignalGeneratorSweepIncrementTimeIntervalView>();

            // Signal generator triggers tab controls.
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersTabViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersTabView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersModeViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersModeView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersSourceViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorTriggersSourceView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorCyclesPerTriggerViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorCyclesPerTriggerView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerTypeViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerTypeView>();
            viewLocator.Register<
                ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerTypeChoiceViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerTypeChoiceView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerThresholdViewModel,
                GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorExtTriggerThresholdView>();
            viewLocator.Register<ViewModels.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorManualTriggerViewModel,
                    GTK.SignalGenerator.OptionsPanel.TriggersTab.SignalGeneratorManualTriggerView>();

            // Arbitrary-waveform editor views: main view, toolbar buttons, options panels (draw,
            // standard, from channel, bit stream, edit) and zoom overview.
            viewLocator.Register<ViewModels.Awg.AwgViewModel,
                AwgView>();
            viewLocator.Register<ViewModels.Awg.AwgToolBarViewModel,
                AwgToolBarView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgExportViewModel,
                GTK.Awg.ToolBar.AwgExportView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgImportViewModel,
                GTK.Awg.ToolBar.AwgImportView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgInteractionModeViewModel,
                GTK.Awg.ToolBar.AwgInteractionModeView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgNumberOfSamplesViewModel,
                GTK.Awg.OptionsPanel.Edit.AwgNumberOfSamplesView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgUndoViewModel,
                GTK.Awg.ToolBar.AwgUndoView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgRedoViewModel,
                GTK.Awg.ToolBar.AwgRedoView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgZoomOverviewShowingViewModel,
                GTK.Awg.ToolBar.AwgZoomOverviewShowingView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgApplyViewModel,
                GTK.Awg.ToolBar.AwgApplyView>();
            viewLocator.Register<ViewModels.Awg.AwgOptionsPanelViewModel,
                AwgOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.AwgDrawOptionsPanelViewModel,
                AwgDrawOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.AwgStandardOptionsPanelViewModel,
                GTK.Awg.OptionsPanel.AwgStandardOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.AwgFromChannelOptionsPanelViewModel,
                GTK.Awg.OptionsPanel.AwgFromChannelOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.AwgGraphViewModel,
                AwgGraphView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgWaveShapesViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgWaveShapesView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgWaveShapeItemViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgWaveShapeItemView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Draw.AwgDrawTypeViewModel,
                GTK.Awg.OptionsPanel.Draw.AwgDrawTypeView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgNumberOfCyclesViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgNumberOfCyclesView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgMinimumWaveValueViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgMinimumWaveValueView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgMaximumWaveValueViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgMaximumWaveValueView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Standard.AwgDutyCycleViewModel,
                GTK.Awg.OptionsPanel.Standard.AwgDutyCycleView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgSelectChannelViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgSelectChannelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgSelectChannelItemViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgSelectChannelItemView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgNumberOfChannelSamplesViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgNumberOfChannelSamplesView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgImportWholeTraceViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgImportWholeTraceView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgImportBetweenTimeRulersViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgImportBetweenTimeRulersView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.FromChannel.AwgFromChannelInfoSectionViewModel,
                GTK.Awg.OptionsPanel.FromChannel.AwgFromChannelInfoSectionView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.AwgBitStreamOptionsPanelViewModel,
                GTK.Awg.OptionsPanel.AwgBitStreamOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.BitStream.AwgBinaryBitStreamViewModel,
                AwgBinaryBitStreamView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.BitStream.AwgHexBitStreamViewModel,
                GTK.Awg.OptionsPanel.BitStream.AwgHexBitStreamView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.BitStream.AwgLogicHighValueViewModel,
                GTK.Awg.OptionsPanel.BitStream.AwgLogicHighValueView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.BitStream.AwgLogicLowValueViewModel,
                GTK.Awg.OptionsPanel.BitStream.AwgLogicLowValueView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.AwgEditOptionsPanelViewModel,
                GTK.Awg.OptionsPanel.AwgEditOptionsPanelView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgScaleViewModel,
                AwgScaleView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgOffsetViewModel,
                GTK.Awg.OptionsPanel.Edit.AwgOffsetView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgNormaliseViewModel,
                GTK.Awg.OptionsPanel.Edit.AwgNormaliseView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgFlipVerticalViewModel,
                GTK.Awg.OptionsPanel.Edit.AwgFlipVerticalView>();
            viewLocator.Register<ViewModels.Awg.OptionsPanel.Edit.AwgFlipHorizontalViewModel,
                GTK.Awg.OptionsPanel.Edit.AwgFlipHorizontalView>();
            viewLocator.Register<ViewModels.Awg.ZoomOverview.AwgZoomOverviewViewModel,
                AwgZoomOverviewView>();
            viewLocator.Register<ViewModels.Awg.ZoomOverview.AwgZoomOverviewGraphViewModel,
                AwgZoomOverviewGraphView>();
            viewLocator.Register<ViewModels.Awg.ZoomOverview.AwgAreaSelectViewModel,
                GTK.Awg.ZoomOverview.AwgAreaSelectView>();
            viewLocator.Register<ViewModels.Awg.ZoomOverview.AwgPanViewModel,
                GTK.Awg.ZoomOverview.AwgPanView>();
            viewLocator.Register<ViewModels.Awg.ZoomOverview.AwgResetZoomViewModel,
                GTK.Awg.ZoomOverview.AwgResetZoomView>();
            viewLocator.Register<ViewModels.Awg.Toolbar.AwgClearViewModel,
                GTK.Awg.ToolBar.AwgClearView>();

            // Demo signals group and its channel, wave type, amplitude, frequency, offset and
            // rotational speed controls.
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsGroupViewModel,
                GTK.DemoSignals.DemoSignalsGroupView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsChannelSelectionViewModel,
                DemoSignalsChannelSelectionView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsWaveTypeViewModel,
                GTK.DemoSignals.DemoSignalsWaveTypeView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsWaveTypeChoiceViewModel,
                GTK.DemoSignals.DemoSignalsWaveTypeChoiceView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsAmplitudeViewModel,
                GTK.DemoSignals.DemoSignalsAmplitudeView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsFrequencyViewModel,
                GTK.DemoSignals.DemoSignalsFrequencyView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsOffsetViewModel,
                GTK.DemoSignals.DemoSignalsOffsetView>();
            viewLocator.Register<ViewModels.DemoSignals.DemoSignalsRotationalSpeedViewModel,
                GTK.DemoSignals.DemoSignalsRotationalSpeedView>();

            // Masks window, toolbar, graph and options panel. The export view comes from
            // GTK.Masks.Toolbar while import and apply-and-close come from GTK.Masks.ToolBar; C#
            // namespaces are case-sensitive, so these are two different namespaces.
            viewLocator.Register<ViewModels.Masks.MasksViewModel,
                MasksView>();
            viewLocator.Register<ViewModels.Masks.MasksWindowOptionsPanelViewModel,
                MasksWindowOptionsPanelView>();
            viewLocator.Register<ViewModels.Masks.MasksToolBarViewModel,
                MasksToolBarView>();
            viewLocator.Register<ViewModels.Masks.MasksGraphViewModel,
                MasksGraphView>();
            viewLocator.Register<ViewModels.Masks.Toolbar.MasksImportViewModel,
                GTK.Masks.ToolBar.MasksImportView>();
            viewLocator.Register<ViewModels.Masks.Toolbar.MasksExportViewModel,
                GTK.Masks.Toolbar.MasksExportView>();
            viewLocator.Register<ViewModels.Masks.Toolbar.MasksApplyAndCloseViewModel,
                GTK.Masks.ToolBar.MasksApplyAndCloseView>();
            viewLocator.Register<ViewModels.Masks.MaskGroupViewModel,
                GTK.Masks.MaskGroupView>();
            viewLocator.Register<ViewModels.Masks.Toolbar.MasksInteractionModeViewModel,
                GTK.Masks.Toolbar.MasksInteractionModeView>();
            viewLocator.Register<ViewModels.OptionsPanel.MaskOptionsPanelViewModel,
                MaskOptionsPanelView>();
            viewLocator.Register<ViewModels.Masks.MaskLozengeViewModel,
                GTK.Masks.MaskLozengeView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MasksOptionsPanelAppliedChannelViewModel,
                MasksAppliedChannelView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MasksOptionsPanelMaskNameViewModel,
                MaskNameView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MaskOptionsPanelEnabledViewModel,
                GTK.Masks.OptionsPanel.MaskOptionsPanelEnabledView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MaskOptionsPanelRemoveViewModel,
                GTK.Masks.OptionsPanel.MaskOptionsPanelRemoveView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.Channel.MaskCreatorSourceViewModel,
                GTK.Masks.OptionsPanel.Channel.MaskCreatorSourceView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.Channel.MaskCreatorSourceItemViewModel,
                GTK.Masks.OptionsPanel.Channel.MaskCreatorSourceItemView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.Channel.MaskCreatorGenerateViewModel,
                MaskGenerateButton>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MasksChannelOptionsPanelViewModel,
                GTK.Masks.OptionsPanel.MasksChannelOptionsPanelView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.Channel.MaskCreatorXAxisViewModel,
                GTK.Masks.OptionsPanel.Channel.MaskCreatorXAxisView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.MaskOptionsPanelEditorButtonViewModel,
               GTK.Masks.OptionsPanel.MaskOptionsPanelEditorButtonView>();
            viewLocator.Register<ViewModels.Masks.OptionsPanel.Channel.MaskCreatorYAxisViewModel,
                GTK.Masks.OptionsPanel.Channel.MaskCreatorYAxisView>();

            // Mask toggle items in the view-channel toggles.
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.MaskToggleItemViewModel,
                GTK.Viewports.ViewChannel.MaskToggleItemView>();
            viewLocator.Register<ViewModels.Viewports.UtilityViewports.ViewChannel.MaskToggleViewModel,
                GTK.Viewports.ViewChannel.MaskToggleView>();

            // Actions: group, remove, name, event selection and options, callbacks and their save,
            // sound, run-external and export-decoder options.
            viewLocator.Register<ViewModels.Actions.ActionGroupViewModel,
                GTK.Actions.ActionGroupView>();
            viewLocator.Register<ViewModels.Actions.ActionRemoveViewModel,
                GTK.Actions.ActionRemoveView>();
            viewLocator.Register<ViewModels.Actions.ActionNameViewModel,
                GTK.Actions.ActionNameView>();
            viewLocator.Register<ViewModels.Actions.ActionEvents.ActionEventsSelectionViewModel,
                GTK.Actions.Events.ActionEventsSelectionView>();
            viewLocator.Register<ViewModels.Actions.ActionEvents.ActionEventSelectionItemViewModel,
                GTK.Actions.Events.ActionEventsSelectionItemView>();
            viewLocator.Register<ViewModels.Actions.ActionEvents.ActionEventOptionsViewModel,
                GTK.Actions.Events.ActionEventOptionsView>();
            viewLocator.Register<ViewModels.Actions.ActionCallbacks.ActionCallbacksViewModel,
                GTK.Actions.Callbacks.ActionCallbacksView>();
            viewLocator.Register<ViewModels.Actions.ActionCallbacks.CallbackItems.ActionCallbackItemViewModel,
                GTK.Actions.Callbacks.ActionCallbackItemView>();
            viewLocator.Register<ViewModels.Actions.ActionCallbacks.ActionAddCallbackItemViewModel,
                GTK.Actions.Callbacks.ActionAddCallbackItemView>();
            viewLocator.Register<ViewModels.Actions.ActionCallbacks.ActionRemoveCallbackViewModel,
                GTK.Actions.Callbacks.ActionRemoveCallbackView>();
            viewLocator.Register<ViewModels.Actions.ActionEnabledViewModel,
                    ActionEnabledView>();
            viewLocator.Register<ViewModels.Actions.ActionAllowExternalCodeViewModel,
                GTK.Actions.ActionAllowExternalCodeView>();
            viewLocator.Register<ViewModels.Actions.ActionEvents.Options.MeasurementLimit.MeasurementLimitEventSourcesViewModel,
                GTK.Actions.Events.Options.MeasurementLimitEventSourcesView>();
            viewLocator.Register<ViewModels.Actions.ActionEvents.Options.Masks.MaskEventSourcesViewModel,
                GTK.Actions.Events.Options.MaskEventSourcesView>();
            viewLocator.Register<ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save.SaveCallbackLocationViewModel,
                GTK.Actions.Callbacks.Options.Save.SaveCallbackLocationView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save.SaveCallbackSavePreferenceViewModel,
                GTK.Actions.Callbacks.Options.Save.SaveCallbackSavePreferenceView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds.SoundCallbackSoundPreferenceViewModel,
                GTK.Actions.Callbacks.Options.Sounds.SoundCallbackSoundPreferenceView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds.SoundPreferenceItemViewModel,
                GTK.Actions.Callbacks.Options.Sounds.SoundPreferenceItemView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds.SoundCustomFilePreferenceViewModel,
                SoundCustomFileView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal.RunExternalCallbackLocationViewModel,
                GTK.Actions.Callbacks.Options.RunExternal.RunExternalCallbackLocationView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal.RunExternalCallbackArgumentsViewModel,
                GTK.Actions.Callbacks.Options.RunExternal.RunExternalCallbackArgumentsView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder.ExportDecoderCallbackLocationViewModel,
                GTK.Actions.Callbacks.Options.ExportDecoder.ExportDecoderCallbackLocationView>();
            viewLocator.Register<
                ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder.ExportDecoderCallbackSourcesViewModel,
                GTK.Actions.Callbacks.Options.ExportDecoder.ExportDecoderCallbackSourcesView>();
            // Open-action file dialog.
            viewLocator.Register<ViewModels.Dialogs.File.OpenActionDialogViewModel,
                OpenActionFileDialog>();

            // Progress bars and their items.
            viewLocator.Register<ViewModels.ProgressBars.ProgressBarsViewModel,
                GTK.ProgressBars.ProgressBarsView>();
            viewLocator.Register<ViewModels.ProgressBars.ProgressBarItemViewModel,
                GTK.ProgressBars.ProgressBarItemView>();

            // Persistence options panel and its preset, line drawing, hold, decay, saturation and
            // intensity views.
            viewLocator.Register<ViewModels.Persistence.PersistenceOptionsPanelViewModel,
                PersistenceOptionsPanelView>();
            viewLocator.Register<ViewModels.Persistence.PersistencePresetViewModel,
                GTK.Persistence.PersistencePresetView>();
            viewLocator.Register<ViewModels.Persistence.PersistenceLineDrawingViewModel,
                GTK.Persistence.PersistenceLineDrawingView>();
            viewLocator.Register<ViewModels.Persistence.PersistenceDataHoldViewModel,
                GTK.Persistence.PersistenceDataHoldView>();
            viewLocator.Register<ViewModels.Persistence.PersistenceDecayTicksViewModel,
                GTK.Persistence.PersistenceDecayTicksView>();
            viewLocator.Register<ViewModels.Persistence.PersistenceSaturationViewModel,
                GTK.Persistence.PersistenceSaturationView>();
            viewLocator.Register<ViewModels.Persistence.PersistenceDecayedIntensityViewModel,
                GTK.Persistence.PersistenceDecayedIntensityView>();

            // Text annotation box.
            viewLocator.Register<ViewModels.Annotations.TextAnnotationViewModel,
                TextAnnotationBox>();

            // Setup wizard items and the auto-complete list boxes for setup wizard and setup by
            // channel label.
            viewLocator.Register<ViewModels.SetupWizard.SetupWizardItemViewModel,
                SetupWizardItemView>();
            viewLocator.Register<ViewModels.SetupWizard.SetupWizardAutoCompleteListBoxViewModel,
                GTK.SetupWizard.SetupWizardAutoCompleteListBoxView>();
            viewLocator.Register<ViewModels.SetupByChannelLabel.SetupByChannelLabelAutoCompleteListBoxViewModel,
                GTK.SetupByChannelLabel.SetupByChannelLabelAutoCompleteListBoxView>();

            // Keyboard shortcut management dialog, settings view, rows and categories.
            viewLocator.Register<ViewModels.Settings.Shortcuts.ManageShortcutsViewModel,
                ManageShortcutsDialog>();
            viewLocator.Register<ViewModels.Settings.Shortcuts.SettingsKeyboardShortcutsViewModel,
                KeyboardShortcutsView>();
            viewLocator.Register<ViewModels.Settings.Shortcuts.ShortcutsItemViewModel,
                ShortcutRowView>();
            viewLocator.Register<ViewModels.Settings.Shortcuts.ShortcutsCategoryViewModel,
                ShortcutsCategoryView>();
        }

        /// <summary>
        /// Registers ISynchronizer at most once per process under the shared lock. Its factory
        /// builds a Synchronizer from a GLib-context scheduler, Rx's thread-pool scheduler and the
        /// view models' synchronized exception handler.
        /// </summary>
        static void InitializeSynchronizer()
        {
            lock (syncRoot)
            {
                if (synchronizerInitialized)
                {
                    return;
                }

                // The GLib synchronization context is wrapped in Rx's
                // SynchronizationContextScheduler, so work scheduled on it is posted through that
                // context. Created once here and captured by the factory, so every Synchronizer
                // the factory builds shares this scheduler.
                var mainThreadScheduler = new SynchronizationContextScheduler(new GLibSynchronizationContext());

                // Rx's shared thread-pool scheduler instance; no new scheduler is created.
                // SynchronizedExceptionHandler is read inside the factory lambda, so its value is
                // taken when the factory runs, not when it is registered.
                var threadPoolScheduler = ThreadPoolScheduler.Instance;

                // Bind the initialisation of a synchroniser instance to the call above to
                // register instances - we need to make sure this thread has the correct
                // synchronisation context to enable the Gtk thread to be tracked.
                VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>()
                    .Factory(
                        type => new Synchronizer(mainThreadScheduler, threadPoolScheduler,
                            Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler))
                    .PreCreateInstance();

                // Set after PreCreateInstance returns; if registration or pre-creation throws, the
                // flag stays false and a later call tries again.
                synchronizerInitialized = true;
            }
        }
    }
}
