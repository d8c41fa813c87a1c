using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Base of the probe chooser's buttons: selected while the channel's probe is one of the button's
    /// probes; a click runs <see cref="OnSelect"/>.
    /// </summary>
    public abstract class ProbeButtonViewModelBase : ChannelViewModelBase
    {
        protected ProbeButtonViewModelBase(ChannelSettings channel)
            : base(channel)
        {
            SelectProbe = new RelayCommand(OnSelect);
        }

        public ICommand SelectProbe { get; }

        public bool Selected => IsSelectedProbe(Channel.Probe);

        /// <summary>Raised when a click asks to show (or hide) this button's child probes.</summary>
        public event EventHandler ExpandRequested;

        protected abstract bool IsSelectedProbe(ProbeDefinition probe);

        protected abstract void OnSelect();

        protected void RequestExpand() => ExpandRequested?.Invoke(this, EventArgs.Empty);

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName == nameof(ChannelSettings.Probe)) RaisePropertyChanged(nameof(Selected));
        }
    }
}
