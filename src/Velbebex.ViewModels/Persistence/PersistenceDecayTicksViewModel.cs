/*
 * Wraps the decay tick count as a stepped value from 1 to 1000 in steps of 1, read from and
 * written to the persistence model. Any edit made here switches the preset to Custom and raises
 * the model's Changed, and model changes made elsewhere re-raise CurrentValue.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Persistence
{
    /// <summary>Captures after which a point fades. Changing it makes the preset Custom.</summary>
    public class PersistenceDecayTicksViewModel : SteppedValueViewModelBase
    {
        private readonly PersistenceModel _model;

        public PersistenceDecayTicksViewModel(PersistenceModel model)
            : base("", 1, 1000, 1, () => model.DecayTicks, v => model.DecayTicks = v)
        {
            _model = model;
            _model.Changed += OnModelChanged;
        }

        public ICommand UpCommand => StepUpCommand;
        public ICommand DownCommand => StepDownCommand;

        /// <summary>
        /// Marks the preset Custom and then raises Changed, so the preset control and the other
        /// settings refresh after this edit.
        /// </summary>
        protected override void OnValueChanged(double value)
        {
            _model.Preset = "Custom";
            _model.RaiseChanged();
        }

        /// <summary>
        /// Keeps the shown value current when a preset or another control changes the model.
        /// </summary>
        private void OnModelChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(CurrentValue));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
