/*
 * Shows how many samples the chosen channel has in the selected capture, or 0 when there is none,
 * as computed by AwgChannelImport.
 */
using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>How many samples the chosen channel has in the selected capture.</summary>
    public class AwgNumberOfChannelSamplesViewModel : ViewModelBase
    {
        private readonly AwgChannelImport _import;

        public AwgNumberOfChannelSamplesViewModel(AwgChannelImport import)
        {
            _import = import;
            _import.Changed += OnChanged;
        }

        public int NumberOfChannelSamples => _import.ChannelSamples;

        /// <summary>
        /// Raised on every import change, including a change of channel, because the count depends
        /// on which channel is chosen.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(NumberOfChannelSamples));

        protected override void Dispose(bool disposing)
        {
            // Detaches from the shared import so it no longer raises changes on a disposed view
            // model.
            if (disposing) _import.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
