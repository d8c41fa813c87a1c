using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.IoC;
using Velbebex.Stubs.DemoDevice;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the capture model: one <see cref="CaptureSession"/> on the demo driver (the
        /// stand-in for the oscilloscope driver), and its parts for view models that take them.
        /// </summary>
        static partial void RegisterCaptureModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<CaptureSession>())
            {
                return;
            }

            var session = new CaptureSession(new DemoDeviceDriver());
            ioc.RegisterInstance(session);
            ioc.RegisterInstance(session.Devices);
            ioc.RegisterInstance(session.Timebase);
            ioc.RegisterInstance(session.Buffers);
            ioc.RegisterInstance(session.Engine);
            ioc.RegisterInstance(session.Zoom);
        }
    }
}
