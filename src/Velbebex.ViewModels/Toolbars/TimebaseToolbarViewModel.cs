using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Interfaces.Timebase;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.CaptureSupport;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Timebase;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The timebase toolbar item: "1 ms/div" with step buttons, the sample count (scope) or bin
    /// count (spectrum) and the sample rate; a click opens the timebase options panel.
    /// </summary>
    public class TimebaseToolbarViewModel : TimebaseViewModelBase
    {
        private readonly PanelLink<TimebaseOptionsPanelViewModel> _panel;
        private readonly SpectrumSettingsModel _spectrum = VelbebexIoC.Default.Resolve<SpectrumSettingsModel>();
        private bool _isPanelOpen;

        public TimebaseToolbarViewModel(CaptureSession session) : base(session)
        {
            // In spectrum mode the toolbar shows the span, which narrows as the time per division grows.
            Previous = new RelayCommand(() => Session.Timebase.Step(ScopeIsSelected ? -1 : 1));
            Next = new RelayCommand(() => Session.Timebase.Step(ScopeIsSelected ? 1 : -1));
            _panel = new PanelLink<TimebaseOptionsPanelViewModel>(open => UiThread.Run(() => IsPanelOpen = open));
            ShowPanel = new RelayCommand(() => _panel.Toggle());
            _spectrum.Changed += OnModelChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        public ICommand ShowPanel { get; }

        public bool IsPanelOpen
        {
            get => _isPanelOpen;
            set => SetProperty(ref _isPanelOpen, value);
        }

        public string TitleResourceId => ScopeIsSelected ? "Toolbars.TimebaseLabel" : "Toolbars.FrequencyLabel";

        /// <summary>The timebase text shown, e.g. 1 ms/div; in spectrum mode the frequency span (half the sample rate).</summary>
        public EngineeringNumber DisplayValue => ScopeIsSelected
            ? Engineering.Create(Session.Timebase.TimePerDivision, "s/div")
            : Engineering.Create(Session.Timebase.SampleRate / 2, "Hz");

        public int SampleQuantity => Session.Timebase.SampleCount;

        public int FilteredNumSamples => Session.Timebase.SampleCount;

        public EngineeringNumber SampleRate => Engineering.Create(Session.Timebase.SampleRate, "S/s");

        public int BinsNumber => _spectrum.NumberOfBins;

        public bool IsUsingEts => false;

        public bool IsEnabled => IsAvailable;

        public SampleMode SampleMode => Session.Timebase.SampleMode == CaptureSampleMode.Time ? SampleMode.Time : SampleMode.Sample;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _panel.Dispose();
                _spectrum.Changed -= OnModelChanged;
            }

            base.Dispose(disposing);
        }
    }
}
