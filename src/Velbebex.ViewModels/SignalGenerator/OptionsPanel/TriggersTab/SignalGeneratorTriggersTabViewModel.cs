/*
 * Builds the triggers tab from six child view models that share one settings object. Each child
 * reads its state from that object and shows or hides itself from the trigger mode and source: the
 * source list needs triggering on, the external type and threshold need the external source, and
 * trigger now needs the manual source. The tab creates the children in its constructor and
 * disposes them in Dispose, which detaches their Changed handlers.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>Triggers tab: mode, source, external type, cycles per trigger, threshold and trigger now.</summary>
    public class SignalGeneratorTriggersTabViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorTriggersTabViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            // All children receive the same instance, so a change of mode or source made in one
            // control updates the availability of the others through the settings Changed event.
            SignalGeneratorTriggersModeViewModel = new SignalGeneratorTriggersModeViewModel(settings);
            SignalGeneratorTriggersSourceViewModel = new SignalGeneratorTriggersSourceViewModel(settings);
            SignalGeneratorExtTriggerTypeViewModel = new SignalGeneratorExtTriggerTypeViewModel(settings);
            SignalGeneratorCyclesPerTriggerViewModel = new SignalGeneratorCyclesPerTriggerViewModel(settings);
            SignalGeneratorExtTriggerThresholdViewModel = new SignalGeneratorExtTriggerThresholdViewModel(settings);
            SignalGeneratorManualTriggerViewModel = new SignalGeneratorManualTriggerViewModel(settings);
        }

        public SignalGeneratorTriggersModeViewModel SignalGeneratorTriggersModeViewModel { get; }

        public SignalGeneratorTriggersSourceViewModel SignalGeneratorTriggersSourceViewModel { get; }

        public SignalGeneratorExtTriggerTypeViewModel SignalGeneratorExtTriggerTypeViewModel { get; }

        public SignalGeneratorCyclesPerTriggerViewModel SignalGeneratorCyclesPerTriggerViewModel { get; }

        public SignalGeneratorExtTriggerThresholdViewModel SignalGeneratorExtTriggerThresholdViewModel { get; }

        public SignalGeneratorManualTriggerViewModel SignalGeneratorManualTriggerViewModel { get; }

        /// <summary>Whether the tab shows only the demo-mode message: false, since the stand-in device generates the output.</summary>
        public bool IsDemoMode => false;

        /// <summary>
        /// Fixed text key of the help link, shared with the sweep tab.
        /// </summary>
        public string AwgHyperlinkId => "SigGen.Help";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child Dispose removes that child's handler from the settings Changed event,
                // so the settings stop calling it after the tab goes away.
                SignalGeneratorTriggersModeViewModel.Dispose();
                SignalGeneratorTriggersSourceViewModel.Dispose();
                SignalGeneratorExtTriggerTypeViewModel.Dispose();
                SignalGeneratorCyclesPerTriggerViewModel.Dispose();
                SignalGeneratorExtTriggerThresholdViewModel.Dispose();
                SignalGeneratorManualTriggerViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
