using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the signal generator settings (limits from the current device's
        /// capabilities), the AWG editor model, and the generator and AWG view models; the AWG
        /// editor's open request ("Custom") shows it as a utility viewport, once.
        /// </summary>
        static partial void RegisterSiggenModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<SignalGeneratorSettings>())
            {
                return;
            }

            var settings = new SignalGeneratorSettings();
            if (ioc.IsRegistered<CaptureSession>())
            {
                var session = ioc.Resolve<CaptureSession>();
                // A device with a generator driver of its own (the demo device) takes the settings;
                // otherwise the generator's output is routed into channel A. A device change sets the
                // capabilities, which hands the settings on again.
                var routed = new RoutedSignalGeneratorOutput(() => session.Devices.Device);
                void FollowDevice()
                {
                    settings.Output = session.Devices.Device as ISignalGeneratorOutput ?? routed;
                    settings.IsDemo = session.Devices.Info?.IsDemo == true;
                    if (session.Devices.Info != null) settings.Capabilities = session.Devices.Info.SignalGenerator;
                }

                FollowDevice();
                session.Devices.DeviceChanged += (s, e) => FollowDevice();
            }

            var awg = new AwgEditorModel(settings);
            ioc.RegisterInstance(settings);
            ioc.RegisterInstance(awg);
            ioc.Register<SignalGeneratorGroupViewModel>();
            ioc.Register<SignalGeneratorOptionsPanelViewModel>();
            ioc.Register<AwgViewModel>();
            ioc.Register<AwgMemberBodyViewModel>();
            ioc.Register<AwgMemberHeaderViewModel>();

            ViewportViewModel awgViewport = null;
            awg.OpenRequested += (s, e) =>
            {
                if (!ioc.IsRegistered<UtilityViewportGridViewModel>()) return;
                var grid = ioc.Resolve<UtilityViewportGridViewModel>();
                if (awgViewport != null && grid.ViewportGrid.Viewports.Contains(awgViewport)) return;
                var body = new AwgMemberBodyViewModel(ioc.Resolve<AwgViewModel>());
                awgViewport = grid.ShowUtility(new AwgMemberHeaderViewModel(body));
            };
        }
    }
}
