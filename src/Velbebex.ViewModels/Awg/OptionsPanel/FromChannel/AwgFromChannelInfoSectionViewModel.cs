/*
 * Shows the result of the last import: samples read, samples now in the buffer, and whether the
 * two differ. It listens to both the import and the model, because later edits can change the
 * buffer length without a new import.
 */
using System;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>After an import: samples read, samples in the AWG, and whether they were resampled.</summary>
    public class AwgFromChannelInfoSectionViewModel : ViewModelBase
    {
        private readonly AwgChannelImport _import;
        private readonly AwgEditorModel _model;

        public AwgFromChannelInfoSectionViewModel(AwgChannelImport import, AwgEditorModel model)
        {
            _import = import;
            _model = model;
            _import.Changed += OnChanged;
            _model.Changed += OnChanged;
        }

        public int NumberOfImportedSamples => _import.ImportedSamples;

        public int NumberOfAwgSamples => _model.Samples.Count;

        public bool DataResampled => _import.DataResampled;

        /// <summary>
        /// Invalidate re-reads every property, since any of the three can change after either
        /// event.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            // Both subscriptions are removed, so neither source keeps this panel alive.
            if (disposing)
            {
                _import.Changed -= OnChanged;
                _model.Changed -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
