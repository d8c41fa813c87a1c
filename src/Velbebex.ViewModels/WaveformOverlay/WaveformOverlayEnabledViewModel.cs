/*
 * Turns the waveform overlay on and off through Enable and Disable commands that write the model's
 * Enabled flag. It re-raises the two derived flags when the model reports a change. IsAvailable is
 * read from the model each time it is asked for.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.WaveformOverlay
{
    /// <summary>Waveform overlay on or off.</summary>
    public class WaveformOverlayEnabledViewModel : ViewModelBase
    {
        private readonly WaveformOverlayModel _model;
        /// <summary>
        /// Visibility is state kept only in this view model, separate from the model's Enabled
        /// flag, and starts as true.
        /// </summary>
        private bool _isVisible = true;

        public WaveformOverlayEnabledViewModel(WaveformOverlayModel model)
        {
            _model = model;
            Enable = new RelayCommand(() => _model.Enabled = true);
            Disable = new RelayCommand(() => _model.Enabled = false);
            _model.Changed += OnChanged;
        }

        public bool IsEnabled => _model.Enabled;
        public bool IsDisabled => !_model.Enabled;
        public bool IsAvailable => _model.IsAvailable;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public ICommand Enable { get; }
        public ICommand Disable { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            // Raised directly on the thread that raised Changed, without going through UiThread.
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsDisabled));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
