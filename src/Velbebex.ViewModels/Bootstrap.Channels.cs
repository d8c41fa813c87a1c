using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SetupByChannelLabel;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the channels model (analog channels, probe library, digital ports and groups),
        /// offers it to the capture engine as its channel settings, follows the device's ranges and
        /// the timebase's resolution, keeps the probes, ranges and couplings in files (asking about
        /// the probes on a mismatch when one is opened), fills the properties sheet with the channel
        /// tiles, and registers the auto setup, default setup and reset configuration tools.
        /// </summary>
        static partial void RegisterChannelsModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<ChannelSettingsModel>())
            {
                return;
            }

            var model = new ChannelSettingsModel();
            ioc.RegisterInstance(model);
            ioc.RegisterInstance(model.ProbeLibrary);
            ioc.RegisterInstance<IChannelSettingsSource>(model);

            if (ioc.IsRegistered<CaptureSession>())
            {
                var session = ioc.Resolve<CaptureSession>();
                session.Engine.Channels = model;
                session.Renderer.Overlays.Add(new DigitalGraphOverlay(model).Draw);
                model.ApplyDeviceInfo(session.Devices.Info);
                // The channel tiles show the resolution the timebase captures at.
                session.Devices.DeviceChanged += (s, e) =>
                {
                    model.ApplyDeviceInfo(session.Devices.Info);
                    model.DeviceResolutionBits = session.Timebase.ResolutionBits;
                };
                model.DeviceResolutionBits = session.Timebase.ResolutionBits;
                // Auto setup also sets the timebase from the signal; default setup restores the timebase's defaults.
                model.AutoSetupDone += (s, e) =>
                {
                    if (model.AutoSetupPeriod.HasValue)
                        session.Timebase.TimePerDivision = ChannelSettingsModel.ChooseTimePerDivision(session.Timebase.Choices, model.AutoSetupPeriod.Value, TimebaseModel.Divisions);
                };
                model.SettingsReset += (s, e) =>
                {
                    session.Timebase.TimePerDivision = 1e-3;
                    session.Timebase.SampleMode = CaptureSampleMode.Time;
                    session.Timebase.TargetSamples = 10000;
                };
                session.Timebase.Changed += (s, e) => model.DeviceResolutionBits = session.Timebase.ResolutionBits;
                var monitor = new ChannelSignalMonitor(model, session.Engine)
                {
                    MainThread = action =>
                    {
                        if (ioc.IsRegistered<ISynchronizer>()) ioc.Resolve<ISynchronizer>().InvokeOnMainThread(action);
                        else action();
                    }
                };

                ioc.RegisterInstance(monitor);
                // The stored buffers (the shown one too, stopped or navigated) take a channel's axis scale, offset and colour as they change, and are drawn again.
                foreach (var channel in model.Channels)
                    channel.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName != nameof(ChannelSettings.AxisScale) && e.PropertyName != nameof(ChannelSettings.AxisOffset) && e.PropertyName != nameof(ChannelSettings.Colour)) return;
                        foreach (var settings in session.Buffers.ToList().Select(b => b.Channels).Where(c => channel.Index < c.Length))
                        {
                            settings[channel.Index].AxisScale = channel.AxisScale;
                            settings[channel.Index].AxisOffset = channel.AxisOffset;
                            settings[channel.Index].Colour = channel.Colour;
                        }

                        session.Renderer.RaiseOverlaysChanged();
                    };
            }

            // Files keep the channels' probes, ranges, couplings and whether each is on; a file's ranges
            // and couplings go onto the channels, and a file whose probes do not all match the library
            // asks which probes to use, otherwise its probes go onto the channels.
            // (FilesModel is one per process: a model that is no longer the registered one does nothing.)
            var files = FilesModel.Instance;
            bool IsCurrent() => ioc.IsRegistered<ChannelSettingsModel>() && ReferenceEquals(ioc.Resolve<ChannelSettingsModel>(), model);
            files.ContentCreated += file =>
            {
                if (IsCurrent()) model.WriteProbeSettings(file.Settings);
            };
            files.ContentApplied += file =>
            {
                if (IsCurrent()) model.ReadRangeAndCouplingSettings(file.Settings);
                var expected = IsCurrent() ? model.ReadProbeSettings(file.Settings) : null;
                if (expected == null || expected.Count == 0) return;
                // The channels come back on or off as the file kept them (a settings file has no buffers that say so).
                foreach (var item in expected.Where(e => e.Value.Enabled != model.Channels[e.Key].IsEnabled))
                    model.Channels[item.Key].Mode = item.Value.Enabled ? ChannelMode.Manual : ChannelMode.Off;
                var dialog = new ProbeMismatchDialogViewModel(model, expected);
                if (dialog.HasMismatch && ChannelDialogs.Show(dialog)) return;
                dialog.Run.Execute(null);
                dialog.Dispose();
            };

            // The tiles of the properties sheet (channels, digital ports, digital groups).
            ioc.RegisterInstance(new ChannelsSheetPopulator(model, ioc.Resolve<PropertiesSheetViewModel>()));

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("AutoSetup", model.AutoSetup);
            tools.RegisterOpenAction("DefaultSetup", model.DefaultSetup);
            // Reset configuration asks first.
            tools.RegisterOpenAction("ResetConfiguration", () => ioc.Resolve<IMessageService>().ShowConfirmation(
                "ResetConfiguration", "Toolbars.ResetConfig.Confirmation", DoNotDisplayAgainOption.DisableFeedback, model.ResetConfiguration));
            // Setup by channel label: the label list opens in the options panel.
            tools.RegisterOpenAction("SetupByChannelLabel", () => OptionsPanelService.Instance.Toggle(
                new SetupByChannelLabelAutoCompleteListBoxViewModel(model)));
        }
    }
}
