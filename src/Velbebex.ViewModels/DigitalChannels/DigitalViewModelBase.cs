using System.ComponentModel;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// Base of the digital view models: follows one object of the channels model (a port, pin or
    /// group) and raises its own properties again when that object changes.
    /// </summary>
    public abstract class DigitalViewModelBase : ViewModelBase
    {
        private readonly INotifyPropertyChanged _source;

        protected DigitalViewModelBase(INotifyPropertyChanged source)
        {
            _source = source;
            if (_source != null) _source.PropertyChanged += OnSourceChanged;
        }

        protected static ChannelSettingsModel Model => VelbebexIoC.Default.Resolve<ChannelSettingsModel>();

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed) OnSourceChanged(e.PropertyName);
        }

        /// <summary>Called when the followed object changes; by default every property is raised again.</summary>
        protected virtual void OnSourceChanged(string propertyName) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing && _source != null) _source.PropertyChanged -= OnSourceChanged;
            base.Dispose(disposing);
        }
    }
}
