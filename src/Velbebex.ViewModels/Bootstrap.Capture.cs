using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.OptionsPanel;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Overvoltage;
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
        /// device-lost dialog when the device goes away, the power warning when the device reports
        /// a supply problem and the overvoltage dialog when a 50 Ω input trips.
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
            session.Engine.PowerStateChanged += (s, state) =>
            {
                if (state != ProbePowerState.Normal) UiThread.Post(() => ShowDialog(new PowerIssuesViewModel(state)));
            };
            session.Engine.OvervoltageTripped += (s, tripped) => UiThread.Post(() => ShowOvervoltage(session, tripped));
        }

        /// <summary>Lists the tripped channels; reset re-arms the inputs (they trip again while the signal is too high), switch to DC puts them on DC 1 MΩ.</summary>
        private static void ShowOvervoltage(CaptureSession session, int[] tripped)
        {
            if (LightboxModel.Instance.Current is OvervoltageResetConfirmationViewModel) return;
            var letters = session.Devices.Info?.AnalogChannels;
            var items = tripped.Select(ch =>
            {
                uint rgb = session.Engine.Channels.GetChannelSettings(ch)?.Colour ?? 0;
                var name = letters != null && ch < letters.Count ? letters[ch] : ch.ToString();
                return new ChannelOvervoltageTripItemViewModel(name, Color.FromArgb((int)(rgb >> 16) & 0xFF, (int)(rgb >> 8) & 0xFF, (int)rgb & 0xFF), true);
            });
            var dialog = new OvervoltageResetConfirmationViewModel(items);
            dialog.ResetRequested += (s, e) => session.Engine.ResetOvervoltage();
            dialog.SwitchToDcRequested += (s, e) =>
            {
                if (!VelbebexIoC.Default.IsRegistered<ChannelSettingsModel>()) return;
                var channels = VelbebexIoC.Default.Resolve<ChannelSettingsModel>().Channels;
                foreach (var ch in tripped.Where(c => c < channels.Count)) channels[ch].Coupling = Coupling.Dc1M;
            };
            ShowDialog(dialog);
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

            // The dialog service opens a lightbox in the main window's overlay and runs a dialog modally.
            if (ioc.IsRegistered<IDialogService>())
            {
                ioc.Resolve<IDialogService>().ShowModal(viewModel);
            }
        }
    }
}
