/*
 * Edits the spectrum view's start and stop frequencies. The model stores them as fractions 0..1 of
 * MaximumFrequency, while the view shows hertz. Every write clamps the fraction, keeps at least
 * 0.001 of the span between start and stop, and then raises the model change.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// Start and stop frequency of the spectrum view, within 0 .. the maximum frequency; the start
    /// stays below the stop. Steps are a tenth of the full span.
    /// </summary>
    public class SpectrumDisplayZoomOptionViewModel : SpectrumOptionViewModelBase
    {
        public SpectrumDisplayZoomOptionViewModel(SpectrumSettingsModel model) : base(model)
        {
            // A step of 0.1 is a tenth of the span. With a maximum of 10 MHz, for example, each
            // press moves the bound by 1 MHz.
            IncreaseStartZoom = new RelayCommand(() => SetStart(Model.StartZoom + 0.1));
            DecreaseStartZoom = new RelayCommand(() => SetStart(Model.StartZoom - 0.1));
            IncreaseStopZoom = new RelayCommand(() => SetStop(Model.StopZoom + 0.1));
            DecreaseStopZoom = new RelayCommand(() => SetStop(Model.StopZoom - 0.1));
        }

        public EngineeringNumber StartZoom
        {
            get => new EngineeringNumber(Model.StartZoom * Model.MaximumFrequency, "Hz");
            // Hertz are converted to a fraction of MaximumFrequency before the clamp in SetStart.
            set { if (value != null) SetStart(value.Value / Model.MaximumFrequency); }
        }

        public EngineeringNumber StopZoom
        {
            get => new EngineeringNumber(Model.StopZoom * Model.MaximumFrequency, "Hz");
            set { if (value != null) SetStop(value.Value / Model.MaximumFrequency); }
        }

        /// <summary>
        /// The start may range from 0 up to the current stop, and the stop from the current start
        /// up to the maximum.
        /// </summary>
        public Range<EngineeringNumber> StartZoomRange =>
            new Range<EngineeringNumber>(new EngineeringNumber(0.0, "Hz"), new EngineeringNumber(Model.StopZoom * Model.MaximumFrequency, "Hz"));

        public Range<EngineeringNumber> StopZoomRange =>
            new Range<EngineeringNumber>(new EngineeringNumber(Model.StartZoom * Model.MaximumFrequency, "Hz"), new EngineeringNumber(Model.MaximumFrequency, "Hz"));

        public ICommand IncreaseStartZoom { get; }
        public ICommand DecreaseStartZoom { get; }
        public ICommand IncreaseStopZoom { get; }
        public ICommand DecreaseStopZoom { get; }

        private void SetStart(double fraction)
        {
            // The start is clamped to 0..StopZoom - 0.001. For example, with StopZoom 0.5 and a 10
            // MHz maximum, entering 6 MHz gives 0.6, which is stored as 0.499, or 4.99 MHz.
            Model.StartZoom = Math.Max(0, Math.Min(Model.StopZoom - 0.001, fraction));
            Model.RaiseChanged();
        }

        private void SetStop(double fraction)
        {
            // The stop is clamped to StartZoom + 0.001..1, so it never passes the start or the
            // maximum frequency.
            Model.StopZoom = Math.Min(1, Math.Max(Model.StartZoom + 0.001, fraction));
            Model.RaiseChanged();
        }
    }
}
