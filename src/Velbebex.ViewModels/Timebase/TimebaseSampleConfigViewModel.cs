/*
 * Drives the sampling settings over the capture session's timebase model. The mode string picks
 * which target is edited: Time mode exposes the target sample count with its range, and Sample
 * mode exposes the target sample rate with its range. The boolean properties let the view show
 * only one of them. Step commands move the active target one 1-2-5 step through
 * TimebaseCalculator. The model's Changed event, relayed on the UI thread, refreshes every
 * dependent property at once, and the streaming and info child view models share the same session.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.Timebase.Options;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The sampling tab: Time mode (the sample count is the target) or Sample mode (the sample
    /// rate is the target), with the target value bounded by its range and stepped 1-2-5 by the
    /// buttons.
    /// </summary>
    public class TimebaseSampleConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// These strings are both the list entries and the values CurrentSampleMode returns, so the
        /// view's selection matches by string equality.
        /// </summary>
        public const string TimeMode = "Time";
        public const string SampleMode = "Sample";

        private readonly CaptureSession _session;
        /// <summary>
        /// The sub-mode choices are held only in this view model, each starting at the single entry
        /// of its list.
        /// </summary>
        private string _currentTargetSampleRateMode = "Fixed";
        private string _currentTargetNoSampleMode = "Maximum";

        public TimebaseSampleConfigViewModel(CaptureSession session)
        {
            _session = session;
            TimebaseStreamingTransitionVM = new TimebaseStreamingTransitionViewModel(session);
            TimebaseStreamingPreviousBufferModeVM = new TimebaseStreamingPreviousBufferModeViewModel(session);
            TimebaseCurrentSettingsInfoVm = new TimebaseCurrentSettingsInfoViewModel(session);
            IncreaseMaxNumberOfSampleCommand = new RelayCommand(() => StepSamples(1));
            DecreaseMaxNumberOfSampleCommand = new RelayCommand(() => StepSamples(-1));
            IncreaseSampleRateCommand = new RelayCommand(() => StepRate(1));
            DecreaseSampleRateCommand = new RelayCommand(() => StepRate(-1));
            _session.Timebase.Changed += OnChanged;
        }

        public ObservableCollection<string> SampleModeList { get; } = new ObservableCollection<string> { TimeMode, SampleMode };

        /// <summary>"Time" or "Sample"; setting it sets the model's sample mode.</summary>
        public string CurrentSampleMode
        {
            // Any model mode other than Time reads back as Sample.
            get => _session.Timebase.SampleMode == CaptureSampleMode.Time ? TimeMode : SampleMode;
            // Any value other than "Sample", including null, selects Time mode.
            set => _session.Timebase.SampleMode = value == SampleMode ? CaptureSampleMode.Sample : CaptureSampleMode.Time;
        }

        public bool IsTargetNoSamples => _session.Timebase.SampleMode == CaptureSampleMode.Time;

        public bool IsTargetSampleRate => _session.Timebase.SampleMode == CaptureSampleMode.Sample;

        /// <summary>The demo device has one way to reach each target, so the sub-mode rows stay hidden.</summary>
        public bool IsTargetModeSupported => false;

        public ObservableCollection<string> TargetSampleRateModeList { get; } = new ObservableCollection<string> { "Fixed" };

        public string CurrentTargetSampleRateMode
        {
            get => _currentTargetSampleRateMode;
            set => SetProperty(ref _currentTargetSampleRateMode, value);
        }

        public ObservableCollection<string> TargetNoSampleModeList { get; } = new ObservableCollection<string> { "Maximum" };

        public string CurrentTargetNoSampleMode
        {
            get => _currentTargetNoSampleMode;
            set => SetProperty(ref _currentTargetNoSampleMode, value);
        }

        public string SampleModeToolTipId => "ContextHelp.Timebase_SampleMode";

        /// <summary>The target sample count (Time mode).</summary>
        public EngineeringNumber TargetNoSamples
        {
            get => Engineering.Create(_session.Timebase.TargetSamples, "S");
            set
            {
                // The count is rounded to the nearest integer, so 1499.6 is stored as 1500; a null
                // value leaves the target unchanged.
                if (value != null) _session.Timebase.TargetSamples = (int)Math.Round(value.Value);
            }
        }

        /// <summary>
        /// The upper bound is the smaller of the model's fixed maximum and the device's per-channel
        /// sample limit, so a device with a lower limit narrows the range; the range is rebuilt on
        /// every read.
        /// </summary>
        public Range<EngineeringNumber> MaxNumberOfSamplesRange => new Range<EngineeringNumber>(
            Engineering.Create(TimebaseModel.MinTargetSamples, "S"),
            Engineering.Create(Math.Min(TimebaseModel.MaxTargetSamples, _session.Timebase.MaxSamplesPerChannel), "S"));

        /// <summary>The target sample rate (Sample mode).</summary>
        public EngineeringNumber SampleRate
        {
            get => Engineering.Create(_session.Timebase.TargetSampleRate, "S/s");
            set
            {
                // Null is ignored; unlike the sample count, the rate is passed on without
                // rounding.
                if (value != null) _session.Timebase.TargetSampleRate = value.Value;
            }
        }

        public Range<EngineeringNumber> SampleRateRange => new Range<EngineeringNumber>(
            Engineering.Create(_session.Timebase.MinSampleRate, "S/s"),
            Engineering.Create(_session.Timebase.MaxSampleRate, "S/s"));

        public ICommand IncreaseMaxNumberOfSampleCommand { get; }

        public ICommand DecreaseMaxNumberOfSampleCommand { get; }

        public ICommand IncreaseSampleRateCommand { get; }

        public ICommand DecreaseSampleRateCommand { get; }

        public TimebaseStreamingTransitionViewModel TimebaseStreamingTransitionVM { get; }

        public TimebaseStreamingPreviousBufferModeViewModel TimebaseStreamingPreviousBufferModeVM { get; }

        public TimebaseCurrentSettingsInfoViewModel TimebaseCurrentSettingsInfoVm { get; }

        private void StepSamples(int steps)
        {
            // Step125 returns a double, so the stepped count is rounded back to an int before it
            // is stored.
            _session.Timebase.TargetSamples = (int)Math.Round(TimebaseCalculator.Step125(_session.Timebase.TargetSamples, steps));
        }

        private void StepRate(int steps)
        {
            // No rounding is needed here because TargetSampleRate takes the double directly.
            _session.Timebase.TargetSampleRate = TimebaseCalculator.Step125(_session.Timebase.TargetSampleRate, steps);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // A single Changed can alter the mode, both targets and both ranges together. All
            // seven dependent properties are therefore raised in one call, once the handler is on
            // the UI thread and only if the view model is still alive.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertiesChanged(nameof(CurrentSampleMode), nameof(IsTargetNoSamples), nameof(IsTargetSampleRate),
                    nameof(TargetNoSamples), nameof(MaxNumberOfSamplesRange), nameof(SampleRate), nameof(SampleRateRange));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
