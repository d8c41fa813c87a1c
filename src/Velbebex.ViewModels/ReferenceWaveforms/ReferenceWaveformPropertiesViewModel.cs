/*
 * Edits the model's currently selected reference waveform: visibility, name, colour, scale, offset
 * and delay. Every read goes to the model's Selected at call time. Every write goes through Apply,
 * which changes the reference and raises the model's Changed event; this view model's own handler
 * then clears any pending name and invalidates all properties, so each edit re-reads everything.
 * Step sizes and the delay limit are derived from the selected reference's samples, so they differ
 * per reference. With nothing selected, the getters return neutral values and writes through Apply
 * do nothing.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// Properties of the selected reference waveform: shown or not, name (validated), colour,
    /// scale, offset and delay.
    /// </summary>
    public class ReferenceWaveformPropertiesViewModel : ViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;
        /// <summary>
        /// Text typed into the name box that has not been applied; null means the box shows the
        /// reference's own name.
        /// </summary>
        private string _pendingName;

        public ReferenceWaveformPropertiesViewModel(ReferenceWaveformsModel model)
        {
            _model = model;
            // Scale steps by factors of two within 0.001 to 1000. For example, 1 becomes 2, and
            // 600 becomes 1200, which is clamped to 1000.
            ScaleNext = new RelayCommand(() => Apply(r => r.Scale = Clamp(r.Scale * 2, 1e-3, 1e3)));
            ScalePrevious = new RelayCommand(() => Apply(r => r.Scale = Clamp(r.Scale / 2, 1e-3, 1e3)));
            OffsetNext = new RelayCommand(() => Apply(r => r.Offset = Clamp(r.Offset + OffsetStep, -1e6, 1e6)));
            OffsetPrevious = new RelayCommand(() => Apply(r => r.Offset = Clamp(r.Offset - OffsetStep, -1e6, 1e6)));
            DelayNext = new RelayCommand(() => Apply(r => r.Delay = Clamp(r.Delay + DelayStep, -DelayLimit, DelayLimit)));
            DelayPrevious = new RelayCommand(() => Apply(r => r.Delay = Clamp(r.Delay - DelayStep, -DelayLimit, DelayLimit)));
            _model.Changed += OnChanged;
        }

        private ReferenceWaveform Current => _model.Selected;

        /// <summary>
        /// Total length of the selected trace in seconds, never below 1e-9, so the delay step and
        /// limit are never zero. For example, 1000 samples at 1e-3 s give 1 s, hence a delay step
        /// of 0.1 s and a limit of ±10 s. With no selection it is 1.
        /// </summary>
        private double Duration => Current == null ? 1 : Math.Max(Current.SampleInterval * Current.Samples.Length, 1e-9);
        private double DelayLimit => 10 * Duration;
        private double DelayStep => Duration / 10;
        /// <summary>
        /// A tenth of the sample span, at least 1e-6. For example, samples from -2 to 3 give 0.5,
        /// and a flat trace gives 1e-6. With no selection or no samples it is 0.1, which also keeps
        /// MaxOf and MinOf from running on an empty array.
        /// </summary>
        private double OffsetStep => Current == null || Current.Samples.Length == 0 ? 0.1 : Math.Max(1e-6, (MaxOf(Current) - MinOf(Current)) / 10);

        public bool IsVisible
        {
            get => Current?.IsVisible ?? false;
            set => Apply(r => r.IsVisible = value);
        }

        public bool IsDigital => Current?.IsDigital ?? false;
        public bool CanEditScaleOffset => Current != null && !Current.IsDigital;
        public bool IsDelayVisible => Current != null;

        /// <summary>The name; an invalid name is shown but not applied.</summary>
        public string ChannelName
        {
            // A pending name wins over the reference's name, so what was typed stays visible even
            // when it is invalid.
            get => _pendingName ?? Current?.Name ?? string.Empty;
            set
            {
                _pendingName = value;
                // A valid name with a selection is written at once, the pending text is dropped
                // and Changed is raised. Otherwise the text stays pending, and IsChannelNameValid,
                // which checks the shown text, turns false for an invalid name.
                if (Current != null && ReferenceWaveform.IsValidName(value))
                {
                    Current.Name = value;
                    _pendingName = null;
                    _model.RaiseChanged();
                }

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsChannelNameValid));
            }
        }

        public bool IsChannelNameValid => ReferenceWaveform.IsValidName(ChannelName);

        public Color Colour
        {
            get => Current != null && Color.TryFromCss(Current.Colour, out var c) ? c : Color.Gray;
            set => Apply(r => r.Colour = value.ToHex());
        }

        public EngineeringNumber Scale
        {
            get => new EngineeringNumber(Current?.Scale ?? 1, "");
            // A null entry is ignored; other typed values are clamped to the same 0.001 to 1000
            // range that the step commands use and ScaleRange reports.
            set { if (value != null) Apply(r => r.Scale = Clamp(value.Value, 1e-3, 1e3)); }
        }

        public Range<EngineeringNumber> ScaleRange => new Range<EngineeringNumber>(new EngineeringNumber(1e-3, ""), new EngineeringNumber(1e3, ""));

        public EngineeringNumber Offset
        {
            get => new EngineeringNumber(Current?.Offset ?? 0, Current?.Unit ?? "");
            set { if (value != null) Apply(r => r.Offset = Clamp(value.Value, -1e6, 1e6)); }
        }

        public Range<EngineeringNumber> OffsetRange => new Range<EngineeringNumber>(new EngineeringNumber(-1e6, Current?.Unit ?? ""), new EngineeringNumber(1e6, Current?.Unit ?? ""));

        public EngineeringNumber Delay
        {
            get => new EngineeringNumber(Current?.Delay ?? 0, "s");
            // The limit is read per call, so the allowed delay depends on the duration of the
            // trace selected at that moment.
            set { if (value != null) Apply(r => r.Delay = Clamp(value.Value, -DelayLimit, DelayLimit)); }
        }

        public Range<EngineeringNumber> DelayRange => new Range<EngineeringNumber>(new EngineeringNumber(-DelayLimit, "s"), new EngineeringNumber(DelayLimit, "s"));

        public ICommand ScaleNext { get; }
        public ICommand ScalePrevious { get; }
        public ICommand OffsetNext { get; }
        public ICommand OffsetPrevious { get; }
        public ICommand DelayNext { get; }
        public ICommand DelayPrevious { get; }

        private static double Clamp(double v, double min, double max) => Math.Max(min, Math.Min(max, v));

        private static double MaxOf(ReferenceWaveform r) { double m = double.MinValue; foreach (var v in r.Samples) m = Math.Max(m, v); return m; }

        private static double MinOf(ReferenceWaveform r) { double m = double.MaxValue; foreach (var v in r.Samples) m = Math.Min(m, v); return m; }

        /// <summary>
        /// Without a selection nothing changes and no event is raised. Otherwise the change is
        /// followed by the model's Changed, which reaches this view model and every other listener.
        /// </summary>
        private void Apply(Action<ReferenceWaveform> change)
        {
            if (Current == null) return;
            change(Current);
            _model.RaiseChanged();
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // Any model change, including selecting another reference, discards a pending name so
            // the box shows the current reference's name.
            _pendingName = null;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
