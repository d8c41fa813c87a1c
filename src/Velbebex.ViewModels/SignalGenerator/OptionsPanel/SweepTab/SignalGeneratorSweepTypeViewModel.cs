/*
 * Offers one choice button per SweepType value and keeps their selected state current. The view
 * model subscribes to the settings in the constructor and unsubscribes in Dispose. After any
 * settings change, it asks every choice to invalidate, so the button for the active direction
 * reads as selected.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Sweep direction: up, down or up-down.</summary>
    public class SignalGeneratorSweepTypeViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorSweepTypeViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            // Enum.GetValues returns the values in order of their underlying numbers, which fixes
            // the button order. A new enum member gets a button with no change here.
            foreach (SweepType t in Enum.GetValues(typeof(SweepType)))
            {
                AvailableSweepTypes.Add(new SignalGeneratorSweepTypeChoiceViewModel(settings, t));
            }

            _settings.Changed += OnChanged;
        }

        public ObservableCollection<SignalGeneratorSweepTypeChoiceViewModel> AvailableSweepTypes { get; } = new ObservableCollection<SignalGeneratorSweepTypeChoiceViewModel>();

        private void OnChanged(object sender, EventArgs e)
        {
            // Every choice is refreshed, since a change may have deselected one button and
            // selected another.
            foreach (var c in AvailableSweepTypes) c.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
