using System;
using System.Collections.Generic;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// The time per division as a choice: the 1-2-5 <see cref="Choices"/> (in seconds, grouped by
    /// SI prefix in the views) and the <see cref="Current"/> one, kept in the timebase model.
    /// </summary>
    public abstract class TimebaseViewModelBase : ViewModelBase
    {
        protected readonly CaptureSession Session;
        private readonly List<EngineeringNumber> _choices;

        protected TimebaseViewModelBase(CaptureSession session)
        {
            Session = session;
            _choices = Engineering.ToNumbers(session.Timebase.Choices, "s");
            session.Timebase.Changed += OnModelChanged;
            session.Devices.DeviceChanged += OnModelChanged;
        }

        public IList<EngineeringNumber> Choices => _choices;

        /// <summary>The time per division; setting it sets the model's.</summary>
        public EngineeringNumber Current
        {
            get => Engineering.Nearest(_choices, Session.Timebase.TimePerDivision);
            set
            {
                if (value != null)
                {
                    Session.Timebase.TimePerDivision = value.Value;
                }
            }
        }

        public bool ScopeIsSelected => Session.Timebase.Instrument == InstrumentKind.Scope;

        public bool IsAvailable => Session.Timebase.IsAvailable;

        /// <summary>
        /// Raises the properties that follow the model (not <see cref="Choices"/>, which never
        /// changes, so the views keep their buttons).
        /// </summary>
        protected virtual void OnModelChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                foreach (var property in GetType().GetProperties())
                {
                    if (property.Name != nameof(Choices) && property.GetIndexParameters().Length == 0)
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
