using System.ComponentModel;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// Base of the trigger view models: reads and writes the shared <see cref="TriggerSettings"/>
    /// and re-raises its properties whenever a setting changes.
    /// </summary>
    public abstract class TriggerSettingsViewModelBase : ViewModelBase
    {
        protected TriggerSettingsViewModelBase(TriggerSettings settings)
        {
            Settings = settings ?? ResolveSettings();
            Settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        protected TriggerSettings Settings { get; }

        /// <summary>Whether the trigger can be changed at all (device allows it and the mode is not None).</summary>
        public virtual bool IsAvailable => Settings.IsAvailable && Settings.Mode != TriggerMode.None;

        /// <summary>The shared settings from the container, or a new set when none is registered.</summary>
        public static TriggerSettings ResolveSettings()
        {
            return VelbebexIoC.Default.IsRegistered<TriggerSettings>() ? VelbebexIoC.Default.Resolve<TriggerSettings>() : new TriggerSettings();
        }

        protected virtual void OnSettingsChanged(string propertyName)
        {
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Settings.PropertyChanged -= OnSettingsPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                OnSettingsChanged(e.PropertyName);
            }
        }
    }
}
