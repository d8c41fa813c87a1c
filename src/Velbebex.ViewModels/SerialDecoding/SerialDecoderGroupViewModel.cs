using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>The decoder tile: its name, a button that reopens the wizard, and delete.</summary>
    public class SerialDecoderGroupViewModel : ViewModelBase
    {
        private readonly SerialDecodingModel _model;

        public SerialDecoderGroupViewModel(SerialDecodingModel model, SerialDecoderConfiguration config)
        {
            _model = model;
            Configuration = config;
            ShowSerialDecoderEditor = new RelayCommand(() => _model.Edit(config));
            Delete = new RelayCommand(() => _model.Remove(config));
            Configuration.Changed += OnChanged;
        }

        public SerialDecoderConfiguration Configuration { get; }

        public string VirtualChannelName => Configuration.Name;

        public int ChannelIndex => _model.Decoders.IndexOf(Configuration);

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
