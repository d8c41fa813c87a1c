using System;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.OptionsPanel;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the capture model: one <see cref="CaptureSession"/> on the demo driver (the
        /// stand-in for the oscilloscope driver) and its parts; registers what opens the
        /// Instruments, Viewports, Connect device and Connect detect tools; and shows the
        /// device-lost dialog when the device goes away.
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

            var tools = MoreToolsModel.Instance;
            tools.RegisterOpenAction("Instruments", () => TogglePanel<InstrumentsOptionsPanelViewModel>());
            tools.RegisterOpenAction("Viewports", () => TogglePanel<ViewportsOptionsPanelViewModel>());
            tools.RegisterOpenAction("ConnectDevice", () => ShowDialog(ioc.Resolve<DeviceSelectionViewModel>()));
            tools.RegisterOpenAction("ConnectDetect", () => ioc.Resolve<UtilityViewportGridViewModel>().ToggleConnectDetect());

            session.Devices.DeviceChanged += (s, e) =>
            {
                if (session.Devices.State != DeviceState.Lost) return;
                UiThread.Run(() =>
                {
                    var lost = new DeviceLostViewModel(session);
                    ShowDialog(lost);
                    lost.RecoverAsync();
                });
            };
        }

        private static void TogglePanel<TPanel>() where TPanel : ViewModelBase
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IOptionsPanelService>())
            {
                ioc.Resolve<IOptionsPanelService>().Toggle(ioc.Resolve<TPanel>());
            }
        }

        private static void ShowDialog(ViewModelBase viewModel)
        {
            var ioc = VelbebexIoC.Default;
            if (viewModel is DeviceSelectionViewModel selection)
            {
                selection.Refresh();
                selection.DialogOpen = true;
            }

            // The device dialogs are lightboxes over the main window.
            if (viewModel is Velbebex.Interfaces.UI.ILightboxViewModel lightbox)
            {
                Helpers.Lightboxes.Open(lightbox);
            }
            else if (ioc.IsRegistered<IDialogService>())
            {
                ioc.Resolve<IDialogService>().Show(viewModel);
            }
        }
    }
}
