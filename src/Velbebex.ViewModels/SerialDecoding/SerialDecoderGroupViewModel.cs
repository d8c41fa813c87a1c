/*
 * Shows one serial decoder as a tile among the virtual channels. Its name is read live from the
 * configuration, and the edit and delete commands hand that configuration back to the decoding
 * model. Any Changed event from the configuration invalidates the tile, so bound properties such
 * as the name are read again. Dispose has to run to detach that handler from a configuration that
 * can outlive the tile.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.VirtualChannels;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>The decoder tile: its name, a button that reopens the wizard, and delete.</summary>
    public class SerialDecoderGroupViewModel : ViewModelBase, IVirtualChannelGroupViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecoderGroupViewModel(SerialDecodingModel model, SerialDecoderConfiguration config, int channelIndex)
        {
            _model = model;
            ChannelIndex = channelIndex;
            Configuration = config;
            // Both commands capture the configuration given here, so they keep acting on it for as
            // long as the tile exists.
            ShowSerialDecoderEditor = new RelayCommand(() => _model.Edit(config));
            Delete = new RelayCommand(() => _model.Remove(config));
            Configuration.Changed += OnChanged;
        }

        public SerialDecoderConfiguration Configuration { get; }

        public string VirtualChannelName => Configuration.Name;

        /// <summary>The tile's own index, by which the properties sheet finds its view to remove it.</summary>
        public int ChannelIndex { get; }

        public string IconResourceId => "IconsImages.MoreTools_SerialDecoding_alpha_216x88";

        public ICommand ShowSerialDecoderEditor { get; }

        public ICommand Delete { get; }

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Configuration.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
