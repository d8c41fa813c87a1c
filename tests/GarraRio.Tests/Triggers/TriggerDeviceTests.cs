using GarraRio.Tests.MainWindow;
using System.Linq;
using GarraRio.Tests.Channels;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Triggers
{
    /// <summary>The trigger against the program's device, and the digital trigger's toggle rows.</summary>
    [Collection("Gtk")]
    public class TriggerDeviceTests
    {
        [Fact]
        public void The_trigger_is_available_while_the_demo_device_is_open_and_offers_every_type()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var settings = VelbebexIoC.Default.Resolve<TriggerSettings>();
            var toolbar = new TriggerOptionsToolbarViewModel(settings);
            var type = new TriggerTypeOptionViewModel(settings);
            try
            {
                if (session.Devices.Device == null)
                {
                    session.Devices.OpenFirst();
                }

                Assert.True(toolbar.Available);
                Assert.True(settings.IsDemo);
                Assert.Equal(TriggerSettings.AllTypes.ToArray(), type.Choices.Select(c => c.TriggerType).ToArray());
                Assert.False(type.IsDemoLabelVisible);

                session.Engine.Stop();
                session.Devices.Close();

                Assert.False(toolbar.Available);
                Assert.False(settings.IsDemo);
            }
            finally
            {
                toolbar.Dispose();
                type.Dispose();
                Bootstrap.ShutDown();
                session.Engine.Stop();
                session.Devices.Close();
            }
        }

        [Fact]
        public void The_digital_trigger_toggles_draw_their_images_at_the_row_size()
        {
            MainWindowRun.StartProgram();
            var vm = new DigitalTriggerToggleItemViewModel(new TriggerSettings(), 0);
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(DigitalTriggerToggleItemViewModel), vm);
            try
            {
                var images = MainWindowRun.Descendants(view).OfType<Gtk.Image>().Where(i => i.Pixbuf != null).ToList();

                Assert.NotEmpty(images);
                Assert.All(images, i => Assert.Equal(16, i.Pixbuf.Height));
            }
            finally
            {
                view.Dispose();
                vm.Dispose();
                Bootstrap.ShutDown();
            }
        }
    }
}
