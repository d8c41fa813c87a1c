using System.ComponentModel;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Base of the view models of one analog channel: holds the channel's settings and re-raises its
    /// own properties when the settings change.
    /// </summary>
    public abstract class ChannelViewModelBase : ViewModelBase
    {
        protected ChannelViewModelBase(ChannelSettings channel)
        {
            Channel = channel;
            Channel.PropertyChanged += OnChannelPropertyChanged;
        }

        /// <summary>The channel's settings.</summary>
        public ChannelSettings Channel { get; }

        /// <summary>The shared channels model (from the container).</summary>
        protected static ChannelSettingsModel Model => VelbebexIoC.Default.Resolve<ChannelSettingsModel>();

        private void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed) OnChannelChanged(e.PropertyName);
        }

        /// <summary>Called when a channel setting changes; by default every property is raised again.</summary>
        protected virtual void OnChannelChanged(string propertyName) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Channel.PropertyChanged -= OnChannelPropertyChanged;
            base.Dispose(disposing);
        }
    }
}
