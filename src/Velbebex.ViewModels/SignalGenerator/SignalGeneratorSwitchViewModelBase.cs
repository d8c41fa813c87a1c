/*
 * Base for an Off/On pair of buttons over one boolean generator setting. Subclasses supply only
 * Read and Write. The base builds the On and Off commands, which write true and false, and derives
 * IsOn and IsOff from Read on every access. It calls Invalidate on each settings Changed event and
 * detaches that handler in Dispose.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>An Off/On pair of buttons over one boolean generator setting.</summary>
    public abstract class SignalGeneratorSwitchViewModelBase : ViewModelBase
    {
        protected SignalGeneratorSwitchViewModelBase(SignalGeneratorSettings settings)
        {
            Settings = settings;
            On = new RelayCommand(() => Write(true));
            Off = new RelayCommand(() => Write(false));
            Settings.Changed += OnChanged;
        }

        public ICommand On { get; }

        public ICommand Off { get; }

        /// <summary>
        /// Computed from Read each time, never cached, so it always follows the settings after a
        /// refresh.
        /// </summary>
        public bool IsOn => Read();

        public bool IsOff => !Read();

        /// <summary>
        /// Subclasses may narrow availability; the base requires only that a generator is present.
        /// </summary>
        public virtual bool Available => Settings.Present;

        /// <summary>
        /// Exposes the possibly overridden Available under the name the view binds.
        /// </summary>
        public bool IsAvailable => Available;

        protected SignalGeneratorSettings Settings { get; }

        protected abstract bool Read();

        protected abstract void Write(bool value);

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
