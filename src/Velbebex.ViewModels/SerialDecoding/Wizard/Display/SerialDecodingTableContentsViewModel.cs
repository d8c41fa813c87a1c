/*
 * Switches the table between packets of all buffers and packets of the current buffer by setting
 * one flag on a decoder configuration. It re-decodes at once when that configuration is already in
 * the model's decoder list.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>Table contents: packets of all buffers, or of the current buffer only.</summary>
    public class SerialDecodingTableContentsViewModel : ViewModelBase
    {
        private readonly SerialDecodingModel _model;
        private readonly SerialDecoderConfiguration _config;

        public SerialDecodingTableContentsViewModel(SerialDecodingModel model, SerialDecoderConfiguration config = null)
        {
            _model = model;
            _config = config;
            AllBuffersSelectionCommand = new RelayCommand(() => Set(TableContents.AllBuffers));
            CurrentBufferSelectionCommand = new RelayCommand(() => Set(TableContents.CurrentBuffer));
        }

        /// <summary>
        /// A configuration passed to the constructor takes priority. Otherwise the current edit is
        /// read on each access, so this follows changes to the edit.
        /// </summary>
        private SerialDecoderConfiguration Config => _config ?? _model.Editing;

        public ICommand AllBuffersSelectionCommand { get; }

        public ICommand CurrentBufferSelectionCommand { get; }

        /// <summary>
        /// Also false when there is no configuration.
        /// </summary>
        public bool ShowAllBuffers => Config?.ShowAllBuffers == true;

        public bool ShowCurrentBuffer => !ShowAllBuffers;

        private void Set(TableContents contents)
        {
            if (Config == null) return;
            Config.ShowAllBuffers = contents == TableContents.AllBuffers;
            // Only a configuration already in the model's Decoders is re-decoded; for any other
            // configuration the flag is just stored.
            if (_model.Decoders.Contains(Config)) _model.Decode(Config);
            Invalidate();
        }
    }
}
