/*
 * Creates one choice button for each wave type in the device's capabilities, and reports the
 * current type with its title and image resource ids. While IsArbitrary is true, all three report
 * the arbitrary or custom entry whatever WaveType holds. Every settings change invalidates this
 * view model and every choice, so selection marks and labels are read again. The Custom command
 * asks the AWG editor model to open. Dispose detaches the Changed handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.DalDefinitions;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>The current wave type, the list to change it, and "Custom" that opens the AWG.</summary>
    public class SignalGeneratorWaveTypeViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorWaveTypeViewModel(SignalGeneratorSettings settings, AwgEditorModel awg)
        {
            _settings = settings;
            // The list is built once from the capabilities at construction and is not rebuilt
            // afterwards.
            foreach (var type in settings.Capabilities.WaveTypes)
            {
                AvailableWaveTypes.Add(new SignalGeneratorWaveTypeChoiceViewModel(settings, type));
            }

            ShowAwgCommand = new RelayCommand(() => awg.RequestOpen());
            _settings.Changed += OnChanged;
        }

        public ObservableCollection<SignalGeneratorWaveTypeChoiceViewModel> AvailableWaveTypes { get; } = new ObservableCollection<SignalGeneratorWaveTypeChoiceViewModel>();

        /// <summary>The wave type shown (Arbitrary when the AWG waveform is on).</summary>
        public WaveType CurrentWaveType =>
            _settings.IsArbitrary ? WaveType.Arbitrary : (WaveType)Enum.Parse(typeof(WaveType), _settings.WaveType.ToString());

        /// <summary>
        /// This is "SigGen.CustomType" for an arbitrary waveform. Otherwise it is
        /// "SigGen.WaveType." followed by the type's name, the same id each choice button uses.
        /// </summary>
        public string TitleResourceId => _settings.IsArbitrary ? "SigGen.CustomType" : "SigGen.WaveType." + _settings.WaveType;

        public string ImageResourceId => SignalGeneratorChoiceViewModelBase.ImageFor(_settings.IsArbitrary ? "Arbitrary" : _settings.WaveType.ToString());

        /// <summary>
        /// Changing the type is offered only while a device is present.
        /// </summary>
        public bool ChangeTypeEnabled => _settings.Present;

        public bool AwgAvailable => _settings.Capabilities.HasArbitrary;

        public ICommand ShowAwgCommand { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            Invalidate();
            // Any change can move the selection from one button to another, so every choice is
            // invalidated, not only the one that changed.
            foreach (var c in AvailableWaveTypes) c.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
