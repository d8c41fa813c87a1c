/*
 * Groups the six controls of the signal generator's basic tab. Each control is built over the same
 * SignalGeneratorSettings, so a change made through one reaches the others through the settings.
 * Only the wave type control also receives the AWG editor model, which its Custom command opens.
 * The tab creates all six children and disposes all six, which detaches whatever handlers they
 * hold on the settings. IsDemoMode is fixed at false, so the full tab is shown and the demo-only
 * message is not. AwgHyperlinkId is a fixed resource id.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>Basic tab: on/off, wave type, frequency, amplitude, offset and filter.</summary>
    public class SignalGeneratorBasicTabViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        /// <summary>
        /// The settings object is shared by every child, and the awg model is passed only to the
        /// wave type control.
        /// </summary>
        public SignalGeneratorBasicTabViewModel(SignalGeneratorSettings settings, AwgEditorModel awg)
        {
            _settings = settings;
            SignalGeneratorEnabledViewModel = new SignalGeneratorEnabledViewModel(settings);
            SignalGeneratorWaveTypeViewModel = new SignalGeneratorWaveTypeViewModel(settings, awg);
            SignalGeneratorFrequencyViewModel = new SignalGeneratorFrequencyViewModel(settings);
            SignalGeneratorAmplitudeViewModel = new SignalGeneratorAmplitudeViewModel(settings);
            SignalGeneratorOffsetViewModel = new SignalGeneratorOffsetViewModel(settings);
            SignalGeneratorFilterEnabledViewModel = new SignalGeneratorFilterEnabledViewModel(settings);
        }

        public SignalGeneratorEnabledViewModel SignalGeneratorEnabledViewModel { get; }

        public SignalGeneratorWaveTypeViewModel SignalGeneratorWaveTypeViewModel { get; }

        public SignalGeneratorFrequencyViewModel SignalGeneratorFrequencyViewModel { get; }

        public SignalGeneratorAmplitudeViewModel SignalGeneratorAmplitudeViewModel { get; }

        public SignalGeneratorOffsetViewModel SignalGeneratorOffsetViewModel { get; }

        public SignalGeneratorFilterEnabledViewModel SignalGeneratorFilterEnabledViewModel { get; }

        /// <summary>Whether the tab shows only the demo-mode message: false, since the stand-in device generates the output.</summary>
        public bool IsDemoMode => false;

        /// <summary>
        /// This is a fixed resource id, not a resolved link.
        /// </summary>
        public string AwgHyperlinkId => "SigGen.Help";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wave type child detaches its Changed handler here. Any handlers held by the
                // others are left to their base classes.
                SignalGeneratorEnabledViewModel.Dispose();
                SignalGeneratorWaveTypeViewModel.Dispose();
                SignalGeneratorFrequencyViewModel.Dispose();
                SignalGeneratorAmplitudeViewModel.Dispose();
                SignalGeneratorOffsetViewModel.Dispose();
                SignalGeneratorFilterEnabledViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
