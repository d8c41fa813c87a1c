using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The time per division as a choice: the 1-2-5 <see cref="Choices"/> (in seconds, grouped by
    /// SI prefix in the views) and the <see cref="Current"/> one, kept in the timebase model. In
    /// spectrum mode the choices are the spans (half the sample rate) that those times give.
    /// </summary>
    public abstract class TimebaseViewModelBase : ViewModelBase
    {
        protected readonly CaptureSession Session;
        private readonly List<EngineeringNumber> _choices;
        private List<EngineeringNumber> _spans;
        private bool _scopeShown;

        protected TimebaseViewModelBase(CaptureSession session)
        {
            Session = session;
            _choices = Engineering.ToNumbers(session.Timebase.Choices, "s");
            _spans = Spans();
            _scopeShown = ScopeIsSelected;
            session.Timebase.Changed += OnModelChanged;
            session.Devices.DeviceChanged += OnModelChanged;
        }

        public IList<EngineeringNumber> Choices => ScopeIsSelected ? _choices : _spans;

        /// <summary>The time per division (the span in spectrum mode); setting it sets the model's.</summary>
        public EngineeringNumber Current
        {
            get => Engineering.Nearest(Choices, ScopeIsSelected ? Session.Timebase.TimePerDivision : Session.Timebase.SampleRate / 2);
            set
            {
                if (value != null)
                {
                    Session.Timebase.TimePerDivision = ScopeIsSelected ? value.Value
                        : Session.Timebase.Choices.OrderBy(t => Math.Abs(Math.Log(SpanAt(t) / value.Value))).First();
                }
            }
        }

        public bool ScopeIsSelected => Session.Timebase.Instrument == InstrumentKind.Scope;

        public bool IsAvailable => Session.Timebase.IsAvailable;

        private double SpanAt(double timePerDivision) => 0.5 / Session.Timebase.SampleIntervalAt(timePerDivision);

        /// <summary>The spans the times per division give, narrowest first.</summary>
        private List<EngineeringNumber> Spans() => Engineering.ToNumbers(Session.Timebase.Choices.Select(SpanAt).Distinct().Reverse(), "Hz");

        /// <summary>
        /// Raises the properties that follow the model (<see cref="Choices"/> only when the list
        /// itself changes, so the views keep their buttons).
        /// </summary>
        protected virtual void OnModelChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                var spans = Spans();
                bool choicesChanged = _scopeShown != ScopeIsSelected || !ScopeIsSelected && !spans.SequenceEqual(_spans);
                _spans = spans;
                _scopeShown = ScopeIsSelected;
                foreach (var property in GetType().GetProperties())
                {
                    if ((property.Name != nameof(Choices) || choicesChanged) && property.GetIndexParameters().Length == 0)
                    {
                        RaisePropertyChanged(property.Name);
                    }
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Session.Timebase.Changed -= OnModelChanged;
                Session.Devices.DeviceChanged -= OnModelChanged;
            }

            base.Dispose(disposing);
        }
    }
}
