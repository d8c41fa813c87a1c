using System.ComponentModel;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the trigger settings and the trigger locator, puts the locator into the
        /// capture engine (Single mode stops the capture after its buffer), and keeps the trigger
        /// sources and the source range in step with the channel settings, and its availability and
        /// demo flag with the device.
        /// </summary>
        static partial void RegisterTriggersModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<TriggerSettings>())
            {
                return;
            }

            var settings = new TriggerSettings();
            var locator = new TriggerLocator(settings);
            ioc.RegisterInstance(settings);
            ioc.RegisterInstance(locator);

            if (ioc.IsRegistered<CaptureEngine>())
            {
                CaptureEngine engine = ioc.Resolve<CaptureEngine>();
                engine.TriggerLocator = locator;
                // Stop() joins the capture thread, so it must not run on that thread: the engine
                // skips the join when called from it.
                locator.SingleCaptureCompleted += (s, e) => System.Threading.ThreadPool.QueueUserWorkItem(_ => engine.Stop());
            }

            if (ioc.IsRegistered<CaptureSession>())
            {
                // The trigger can be set only while a device is open; the demo flag comes from the device.
                DeviceController devices = ioc.Resolve<CaptureSession>().Devices;
                void FollowDevice()
                {
                    settings.IsAvailable = devices.Device != null && devices.State == DeviceState.Open;
                    settings.IsDemo = devices.Info?.IsDemo == true;
                }

                FollowDevice();
                devices.DeviceChanged += (s, e) => FollowDevice();
            }

            if (ioc.IsRegistered<ChannelSettingsModel>())
            {
                ChannelSettingsModel channels = ioc.Resolve<ChannelSettingsModel>();
                void Update()
                {
                    settings.AvailableSources = channels.Channels.Select(c => c.Letter).ToList();
                    ChannelSettings source = channels.Channels.FirstOrDefault(c => c.Letter == settings.Source);
                    if (source?.CurrentRange != null)
                    {
                        settings.SourceRange = System.Math.Max(System.Math.Abs(source.CurrentRange.Min), System.Math.Abs(source.CurrentRange.Max));
                        settings.SourceUnit = source.CurrentRange.Unit ?? "V";
                    }
                }

                Update();
                channels.SettingsReset += (s, e) => settings.Reset();
                foreach (ChannelSettings channel in channels.Channels)
                {
                    channel.PropertyChanged += (s, e) => Update();
                }
                settings.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(TriggerSettings.Source))
                    {
                        Update();
                    }
                };
            }
        }
    }
}
