using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.ViewModels.Timebase.Options;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The timebase tab of the timebase options panel: the grid of times per division, with the
    /// current settings summary (scope) or the spectrum zoom and settings (spectrum).
    /// </summary>
    public class TimebaseCollectionConfigViewModel : TimebaseViewModelBase
    {
        public TimebaseCollectionConfigViewModel(CaptureSession session) : base(session)
        {
            TimebaseCurrentSettingsInfoVm = new TimebaseCurrentSettingsInfoViewModel(session);
            SpectrumDisplayZoomOptionVm = VelbebexIoC.Default.Resolve<SpectrumDisplayZoomOptionViewModel>();
            SpectrumCurrentSettingsInfoVm = VelbebexIoC.Default.Resolve<SpectrumCurrentSettingsInfoViewModel>();
        }

        public TimebaseCurrentSettingsInfoViewModel TimebaseCurrentSettingsInfoVm { get; }

        public SpectrumDisplayZoomOptionViewModel SpectrumDisplayZoomOptionVm { get; }

        public SpectrumCurrentSettingsInfoViewModel SpectrumCurrentSettingsInfoVm { get; }
    }
}
