/*
 * Runs the demo channel's wave type picker. It builds one choice per DemoWaveType and translates
 * by enum name between the demo device's DemoWaveType and the generator's WaveType. A picked type
 * is written into the current channel's settings. When the target raises Changed, the choices'
 * IsSelected flags and the current type's title and image are refreshed on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.DalDefinitions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>The wave type of the selected demo channel, picked from the wave types the demo device makes.</summary>
    public class DemoSignalsWaveTypeViewModel : ViewModelBase
    {
        private readonly DemoSignalTarget _target;

        internal DemoSignalsWaveTypeViewModel(DemoSignalTarget target)
        {
            _target = target;
            // Every DemoWaveType name must also be a WaveType name, or Enum.Parse in ToWaveType
            // throws here.
            AvailableWaveTypes = Enum.GetValues(typeof(DemoWaveType)).Cast<DemoWaveType>()
                .Select(w => new DemoSignalsWaveTypeChoiceViewModel(ToWaveType(w), SetWaveType)).ToList();
            ShowAwgCommand = new RelayCommand(() => { }, () => AwgAvailable);
            _target.Changed += OnChanged;
            UpdateSelection();
        }

        public IReadOnlyList<DemoSignalsWaveTypeChoiceViewModel> AvailableWaveTypes { get; }

        /// <summary>
        /// With no current settings, the picker shows Sine.
        /// </summary>
        public WaveType CurrentWaveType => ToWaveType(_target.Current?.WaveType ?? DemoWaveType.Sine);

        public string TitleResourceId => "SignalGenerator.WaveType." + CurrentWaveType;

        public string ImageResourceId => "IconsImages.SignalGenerator_" + CurrentWaveType + "_216x136";

        /// <summary>The demo device plays no arbitrary waveforms.</summary>
        public bool AwgAvailable => false;

        public ICommand ShowAwgCommand { get; }

        public static WaveType ToWaveType(DemoWaveType w) => (WaveType)Enum.Parse(typeof(WaveType), w.ToString());

        public static DemoWaveType ToDemoWaveType(WaveType w) =>
            Enum.TryParse(w.ToString(), out DemoWaveType d) ? d : DemoWaveType.Sine;

        private void SetWaveType(WaveType waveType)
        {
            var settings = _target.Current;
            // Nothing is written when no channel settings are current. The choices' selection
            // moves only when _target raises Changed.
            if (settings != null) settings.WaveType = ToDemoWaveType(waveType);
        }

        private void UpdateSelection()
        {
            var current = CurrentWaveType;
            // Each choice maps a distinct DemoWaveType name, so exactly one choice ends up
            // selected.
            foreach (var choice in AvailableWaveTypes) choice.IsSelected = choice.WaveType == current;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                UpdateSelection();
                RaisePropertyChanged(nameof(CurrentWaveType));
                RaisePropertyChanged(nameof(TitleResourceId));
                RaisePropertyChanged(nameof(ImageResourceId));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _target.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
