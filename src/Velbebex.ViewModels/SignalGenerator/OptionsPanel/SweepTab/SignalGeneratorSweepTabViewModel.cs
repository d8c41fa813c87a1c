/*
 * Builds the sweep tab from six child view models, each handed the same settings object, so every
 * control reads and writes one shared state and refreshes on its Changed event. The tab owns the
 * children: it creates them all in the constructor and disposes each one in Dispose, which removes
 * their handlers from the settings. The view binds straight to the child properties. The tab
 * itself adds only a fixed help-link key and the demo flag.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Sweep tab: on/off, direction, start, stop, increment and interval.</summary>
    public class SignalGeneratorSweepTabViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorSweepTabViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            // Every child gets the same settings instance and reads its value from it on demand,
            // so a change made through one control shows in the others once the settings raise
            // Changed.
            SignalGeneratorSweepModeViewModel = new SignalGeneratorSweepModeViewModel(settings);
            SignalGeneratorSweepTypeViewModel = new SignalGeneratorSweepTypeViewModel(settings);
            SignalGeneratorSweepStartFrequencyViewModel = new SignalGeneratorSweepStartFrequencyViewModel(settings);
            SignalGeneratorSweepStopFrequencyViewModel = new SignalGeneratorSweepStopFrequencyViewModel(settings);
            SignalGeneratorSweepFrequencyIncrementViewModel = new SignalGeneratorSweepFrequencyIncrementViewModel(settings);
            SignalGeneratorSweepIncrementTimeIntervalViewModel = new SignalGeneratorSweepIncrementTimeIntervalViewModel(settings);
        }

        public SignalGeneratorSweepModeViewModel SignalGeneratorSweepModeViewModel { get; }

        public SignalGeneratorSweepTypeViewModel SignalGeneratorSweepTypeViewModel { get; }

        public SignalGeneratorSweepStartFrequencyViewModel SignalGeneratorSweepStartFrequencyViewModel { get; }

        public SignalGeneratorSweepStopFrequencyViewModel SignalGeneratorSweepStopFrequencyViewModel { get; }

        public SignalGeneratorSweepFrequencyIncrementViewModel SignalGeneratorSweepFrequencyIncrementViewModel { get; }

        public SignalGeneratorSweepIncrementTimeIntervalViewModel SignalGeneratorSweepIncrementTimeIntervalViewModel { get; }

        /// <summary>Whether the tab shows only the demo-mode message: false, since the stand-in device generates the output.</summary>
        public bool IsDemoMode => false;

        /// <summary>
        /// Fixed text key of the help link; the triggers tab uses the same key.
        /// </summary>
        public string AwgHyperlinkId => "SigGen.Help";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing each child unsubscribes it from the settings Changed event. Without
                // this, the settings would keep holding and calling the children's handlers after
                // the tab is gone.
                SignalGeneratorSweepModeViewModel.Dispose();
                SignalGeneratorSweepTypeViewModel.Dispose();
                SignalGeneratorSweepStartFrequencyViewModel.Dispose();
                SignalGeneratorSweepStopFrequencyViewModel.Dispose();
                SignalGeneratorSweepFrequencyIncrementViewModel.Dispose();
                SignalGeneratorSweepIncrementTimeIntervalViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
