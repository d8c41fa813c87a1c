/*
 * Shows one reference waveform as a channel-bar tile with its name and a colour parsed from the
 * reference's CSS colour text, gray when that text does not parse. The tile listens to the shared
 * model's Changed event and calls Invalidate on every change, so renames and recolours made
 * elsewhere reach it. Its ShowPanel command selects this reference in the model, raises Changed so
 * every listener sees the new selection, and then asks the more-tools model to open the references
 * panel.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>The button of a reference waveform in the channel bar: name and colour; a click opens the references panel on it.</summary>
    public class ReferenceWaveformGroupViewModel : ViewModelBase, IReferenceWaveformGroupViewModel, VirtualChannels.IVirtualChannelOptionsViewModel, VirtualChannels.IVirtualChannelGroupViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;

        public ReferenceWaveformGroupViewModel(ReferenceWaveformsModel model, ReferenceWaveform reference, int channelIndex)
        {
            _model = model;
            Reference = reference;
            ChannelIndex = channelIndex;
            // The selection is set and announced before the panel is opened, so the panel's view
            // models read this reference as Selected.
            ShowPanel = new RelayCommand(() =>
            {
                _model.Selected = Reference;
                _model.RaiseChanged();
                MoreToolsModel.Instance.TryOpen("ReferenceWaveforms");
            });
            _model.Changed += OnChanged;
        }

        public ReferenceWaveform Reference { get; }
        public int ChannelIndex { get; }
        public string VirtualChannelName => Reference.Name;
        public Color Colour => Color.TryFromCss(Reference.Colour, out var c) ? c : Color.Gray;
        public ICommand ShowPanel { get; }

        /// <summary>The tile is its own group in the properties sheet.</summary>
        public VirtualChannels.IVirtualChannelGroupViewModelBase VirtualChannelGroupViewModel => this;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            // Without removing the handler, the model's event would keep this tile reachable and
            // keep invalidating it after disposal.
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
