using System.Reactive.Disposables;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Stubs.DemoDevice;

namespace Velbebex.GarraRio
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Creates the device controller (the capture session registered by the view models'
        /// RegisterCaptureModels, or a new one on the demo driver), joins it to the trigger and
        /// channel models when they are registered, opens the first device found and starts
        /// capturing, unless a data file opened at start-up ("Last file") holds the capture: then it
        /// stays stopped on the file, as when a file is opened by hand. The shut-down (the
        /// application disposables) stops the capture and closes the device.
        /// </summary>
        public static CaptureSession CreateDeviceController()
        {
            var ioc = VelbebexIoC.Default;
            CaptureSession session;
            if (ioc.IsRegistered<CaptureSession>())
            {
                session = ioc.Resolve<CaptureSession>();
            }
            else
            {
                session = new CaptureSession(new DemoDeviceDriver());
                ioc.RegisterInstance(session);
            }

            if (ioc.IsRegistered<ITriggerLocator>())
            {
                session.Engine.TriggerLocator = ioc.Resolve<ITriggerLocator>();
            }

            if (ioc.IsRegistered<IChannelSettingsSource>())
            {
                session.Engine.Channels = ioc.Resolve<IChannelSettingsSource>();
            }

            session.Devices.Refresh();
            if (session.Devices.Device == null && session.Devices.OpenFirst() && session.Buffers.Count == 0)
            {
                session.Engine.Start();
            }

            if (ioc.IsRegistered<IApplicationDisposables>())
            {
                ioc.Resolve<IApplicationDisposables>().Add(Disposable.Create(() =>
                {
                    session.Engine.Stop();
                    session.Devices.Close();
                }));
            }

            return session;
        }
    }
}
