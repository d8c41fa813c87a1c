using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.MainWindow;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the channels model (analog channels, probe library, digital ports and groups),
        /// offers it to the capture engine as its channel settings, follows the device's ranges and
        /// the timebase's resolution, fills the properties sheet with the channel tiles, and registers
        /// the auto setup, default setup and reset configuration tools.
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
            }

            // The tiles of the properties sheet (channels, digital ports, digital groups).
            ioc.RegisterInstance(new ChannelsSheetPopulator(model, ioc.Resolve<PropertiesSheetViewModel>()));

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("AutoSetup", model.AutoSetup);
            tools.RegisterOpenAction("DefaultSetup", model.DefaultSetup);
            tools.RegisterOpenAction("ResetConfiguration", model.ResetConfiguration);
        }
    }
}
