using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>The button of an active maths channel in the channel bar: name and colour; a click opens the maths panel.</summary>
    public class MathsChannelGroupViewModel : ViewModelBase, IMathsChannelGroupViewModel, VirtualChannels.IVirtualChannelOptionsViewModel, VirtualChannels.IVirtualChannelGroupViewModelBase
    {
        private readonly MathsModel _model;

        public MathsChannelGroupViewModel(MathsModel model, MathsChannel channel, int channelIndex)
        {
            _model = model;
            Channel = channel;
            ChannelIndex = channelIndex;
            ShowPanel = new RelayCommand(() =>
            {
                _model.Selected = Channel;
                MoreToolsModel.Instance.TryOpen("MathChannels");
            });
            _model.Changed += OnChanged;
        }

        public MathsChannel Channel { get; }

        /// <summary>Position among the channel bar's buttons.</summary>
        public int ChannelIndex { get; }

        public string VirtualChannelName => Channel.Name;

        public Color Colour => Color.TryFromCss(Channel.Colour, out var c) ? c : Color.Orange;

        public string IconResourceId => "IconsImages.MoreTools_MathsChannels_alpha_216x136";

        public ICommand ShowPanel { get; }

        /// <summary>The tile is its own group in the properties sheet.</summary>
        public VirtualChannels.IVirtualChannelGroupViewModelBase VirtualChannelGroupViewModel => this;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
