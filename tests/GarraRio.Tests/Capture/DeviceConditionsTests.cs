/*
 * Runs the main window while the demo device reports a lost connection, a power warning or an
 * overvoltage trip, then checks the dialog each raises and how it ends. The tests share the Gtk
 * collection and reach the program's session and channel models through the IoC container. They
 * drive the Gtk loop themselves through Pump, polling until each condition holds. Device state
 * changed by a test is put back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Xunit;
using static GarraRio.Tests.MainWindow.MainWindowRun;

namespace GarraRio.Tests.Capture
{
    /// <summary>What the device reports while the program runs: lost, power warnings, overvoltage trips; each dialog through the program's dialog service.</summary>
    [Collection("Gtk")]
    public class DeviceConditionsTests
    {
        /// <summary>
        /// Pumps the Gtk loop until the condition holds or about ten seconds pass, 500 rounds of 20
        /// ms each. It returns either way, leaving the caller's asserts to report a timeout.
        /// </summary>
        private static void PumpUntil(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Pump();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Resolved afresh on each read rather than cached in a field.
        /// </summary>
        private static CaptureSession Session => VelbebexIoC.Default.Resolve<CaptureSession>();

        [Fact]
        public void DeviceDropOpensTheLostDialogAndRecoveryRestartsTheCapture()
        {
            Run(window =>
            {
                var shown = new List<ILightboxViewModel>();
                // Every lightbox is recorded because the test waits for the lost dialog to close
                // again and only then inspects it.
                using (LightboxModel.Instance.CurrentLightbox.Subscribe(shown.Add))
                {
                    PumpUntil(() => Session.Engine.IsRunning);
                    ((DemoScopeDevice)Session.Devices.Device).Disconnect();
                    // Waits for the whole round trip: the lost dialog shown, the lightbox closed
                    // again, and capture running once more.
                    PumpUntil(() => shown.OfType<DeviceLostViewModel>().Any() && !LightboxModel.Instance.IsOpen && Session.Engine.IsRunning);
                }

                var lost = shown.OfType<DeviceLostViewModel>().Single();
                Assert.Equal(DeviceRecoveryStage.OpenSucessful, lost.RecoveryStage);
                Assert.Equal(DeviceState.Open, Session.Devices.State);
            });
        }

        [Fact]
        public void PowerWarningRunsItsDialogUntilOk()
        {
            Run(window =>
            {
                string title = null;
                // Every 50 ms this looks for a visible top-level window whose type is named
                // PowerIssuesView. Returning true keeps the timer polling, and returning false
                // stops it once the dialog has been clicked.
                GLib.Timeout.Add(50, () =>
                {
                    var dialog = Gtk.Window.ListToplevels().FirstOrDefault(w => w.GetType().Name == "PowerIssuesView" && w.Visible);
                    if (dialog == null) return true;
                    title = dialog.Title;
                    Click(dialog);
                    return false;
                });
                var device = (DemoScopeDevice)Session.Devices.Device;
                try
                {
                    // Under-voltage is raised only until the dialog's title is read. The finally
                    // block returns the device to normal power so the warning does not outlast the
                    // test.
                    device.PowerState = ProbePowerState.DeviceUnderVoltage;
                    PumpUntil(() => title != null);
                }
                finally
                {
                    device.PowerState = ProbePowerState.Normal;
                }

                Assert.Equal("Information", title);
                // Clicking the dialog must close it, so the test waits for the window to hide
                // before asserting.
                PumpUntil(() => !Gtk.Window.ListToplevels().Any(w => w.GetType().Name == "PowerIssuesView" && w.Visible));
                Assert.DoesNotContain(Gtk.Window.ListToplevels(), w => w.GetType().Name == "PowerIssuesView" && w.Visible);
            });
        }

        [Fact]
        public void FiftyOhmInputTripsOverFiveVoltsResetTripsAgainAndSwitchToDcClears()
        {
            Run(window =>
            {
                var channel = VelbebexIoC.Default.Resolve<ChannelSettingsModel>().Channels[0];
                var signal = Session.DemoSignals[0];
                try
                {
                    // On 50 Ω coupling, a 10 V amplitude must raise the reset confirmation naming
                    // only channel A, with its trip item visible in the window.
                    channel.Coupling = Coupling.Dc50R;
                    signal.Amplitude = 10;
                    PumpUntil(() => LightboxModel.Instance.Current is OvervoltageResetConfirmationViewModel);
                    var first = Assert.IsType<OvervoltageResetConfirmationViewModel>(LightboxModel.Instance.Current);
                    Assert.Equal("A", first.Statuses.Single().Name);
                    Assert.True(Find(window, "OvervoltageTripItemView").Visible);

                    // Switching back to 50 Ω with the signal still at 10 V trips again, so a
                    // second confirmation, a different instance, must appear.
                    first.SwitchTo50Ohm.Execute(null);
                    PumpUntil(() => LightboxModel.Instance.Current is OvervoltageResetConfirmationViewModel again && again != first);
                    var second = Assert.IsType<OvervoltageResetConfirmationViewModel>(LightboxModel.Instance.Current);

                    // Cancel moves the channel to DC 1 MΩ instead. Capture then resumes with peaks
                    // above 4 V and no dialog open.
                    second.Cancel.Execute(null);
                    Assert.Equal(Coupling.Dc1M, channel.Coupling);
                    PumpUntil(() => Session.Buffers.Latest?.Samples[0]?.Max() > 4);
                    Assert.False(LightboxModel.Instance.IsOpen);
                    Assert.True(Session.Buffers.Latest.Samples[0].Max() > 4);
                }
                finally
                {
                    // Later tests in the collection must start from a 1 V signal, DC 1 MΩ coupling
                    // and no open lightbox.
                    signal.Amplitude = 1;
                    channel.Coupling = Coupling.Dc1M;
                    LightboxModel.Instance.Close();
                }
            });
        }
    }
}
