/*
 * Wraps the decayed intensity as a stepped percentage from 0 to 100 in steps of 5, read from and
 * written to the persistence model. An edit made here switches the preset to Custom and raises the
 * model's Changed, and model changes made elsewhere re-raise CurrentValue.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>Intensity, in percent, that a decayed point keeps. Changing it makes the preset Custom.</summary>
    public class PersistenceDecayedIntensityViewModel : SteppedValueViewModelBase
    {
        private readonly PersistenceModel _model;

        public PersistenceDecayedIntensityViewModel(PersistenceModel model)
            : base("%", 0, 100, 5, () => model.DecayedIntensity, v => model.DecayedIntensity = v)
        {
            _model = model;
            _model.Changed += OnModelChanged;
        }

        public ICommand UpCommand => StepUpCommand;
        public ICommand DownCommand => StepDownCommand;

        protected override void OnValueChanged(double value)
        {
            // Custom is set before RaiseChanged so the preset control sees the new preset when it
            // refreshes.
            _model.Preset = "Custom";
            _model.RaiseChanged();
        }

        private void OnModelChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(CurrentValue));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
