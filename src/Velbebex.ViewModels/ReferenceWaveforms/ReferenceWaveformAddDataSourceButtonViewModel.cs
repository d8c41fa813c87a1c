/*
 * One add button that snapshots a named source into a new reference waveform. The create command
 * can execute only while the model reports data for that source. On each model Changed, the button
 * re-raises IsDataAvailable and the command's can-execute state, so its enabled state follows the
 * data. The handler is detached in Dispose.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>Snapshots one source (a channel or maths channel) as a new reference waveform.</summary>
    public class ReferenceWaveformAddDataSourceButtonViewModel : AddButtonViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;
        private readonly string _source;
        private readonly RelayCommand _create;

        public ReferenceWaveformAddDataSourceButtonViewModel(ReferenceWaveformsModel model, string source)
        {
            _model = model;
            _source = source;
            // The can-execute check is tied to IsDataAvailable, so the button is disabled whenever
            // the model has no data for the source.
            _create = new RelayCommand(() => _model.Create(_source), () => IsDataAvailable);
            _model.Changed += OnChanged;
        }

        public override string Name => _source;
        public override bool IsDataAvailable => _model.HasData(_source);
        public override ICommand CreateReferenceWaveform => _create;

        private void OnChanged(object sender, EventArgs e)
        {
            // Both IsDataAvailable and the command's can-execute state are re-raised: the first
            // updates bindings to the property, the second re-enables or disables the button.
            RaisePropertyChanged(nameof(IsDataAvailable));
            _create.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
