using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the channels model (analog channels, probe library, digital ports and groups),
        /// offers it to the capture engine as its channel settings, follows the device's ranges, and
        /// registers the auto setup, default setup and reset configuration tools.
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
                model.ApplyDeviceInfo(session.Devices.Info);
                session.Devices.DeviceChanged += (s, e) => model.ApplyDeviceInfo(session.Devices.Info);
                ioc.RegisterInstance(new ChannelSignalMonitor(model, session.Engine));
            }

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("AutoSetup", model.AutoSetup);
            tools.RegisterOpenAction("DefaultSetup", model.DefaultSetup);
            tools.RegisterOpenAction("ResetConfiguration", model.ResetConfiguration);
        }
    }
}
