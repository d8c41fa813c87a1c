using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The channel-labels utility viewport: one label row per analog channel.
    /// </summary>
    public class ChannelLabelsViewportMemberViewModel : ViewModelBase
    {
        private readonly SynchronizedCollection<ChannelLabelInformationViewModel> _channels;
        private double _ratio = 0.25;

        public ChannelLabelsViewportMemberViewModel(ChannelSettingsModel model)
        {
            _channels = new SynchronizedCollection<ChannelLabelInformationViewModel>(
                model.Channels.Where(c => c.IsAvailable).Select(c => new ChannelLabelInformationViewModel(model, c)));
            RatioChangeRequest = new RelayCommand<double>(r => Ratio = r);
        }

        public ISynchronizedCollection<ChannelLabelInformationViewModel> ChannelsCollection => _channels;

        /// <summary>The share of the viewport height the labels ask for (0..1).</summary>
        public double Ratio
        {
            get => _ratio;
            private set => SetProperty(ref _ratio, System.Math.Max(0.05, System.Math.Min(1, value)));
        }

        /// <summary>The view asks for a height ratio that fits its rows.</summary>
        public ICommand RatioChangeRequest { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var vm in _channels) vm.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
