/*
 * Builds the trigger options panel: it fixes one trigger settings object and hands it to every
 * section and control view model, so they all edit the same state. A settings PropertyChanged
 * handler re-raises the two flags that pick between the digital and logic sections. Dispose
 * detaches that handler first and then disposes every child it created.
 */
using System.ComponentModel;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Triggers;
using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The trigger options panel: mode, segments, type, and the sections that show for the type
    /// (source and thresholds, logic, digital, time qualifier, horizontal).
    /// </summary>
    public class TriggerOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly TriggerSettings _settings;

        public TriggerOptionsPanelViewModel(TriggerSettings settings = null)
        {
            // A null argument falls back to ResolveSettings. The resolved instance is then passed
            // to each child explicitly, so the three category sections, which also accept null,
            // never resolve a settings object of their own.
            _settings = settings ?? TriggerSettingsViewModelBase.ResolveSettings();
            // Detached as the first step of Dispose, before the children are torn down.
            _settings.PropertyChanged += OnSettingsPropertyChanged;
            TriggerModeVM = new TriggerModeViewModel(_settings);
            TriggerSegmentVM = new TriggerSegmentsViewModel(_settings);
            TriggerTypeVM = new TriggerTypeOptionViewModel(_settings);
            ChannelCategoryViewModel = new TriggerOptionsPanelChannelCategoryViewModel(_settings);
            TimeCategoryViewModel = new TriggerOptionsPanelTimeCategoryViewModel(_settings);
            HorizontalCategoryViewModel = new TriggerOptionsPanelHorizontalCategoryViewModel(_settings);
            DigitalTriggerViewModel = new DigitalTriggerViewModel(_settings);
            LogicTriggerViewModel = new LogicTriggerViewModel(_settings);
        }

        public TriggerModeViewModel TriggerModeVM { get; }

        public TriggerSegmentsViewModel TriggerSegmentVM { get; }

        public TriggerTypeOptionViewModel TriggerTypeVM { get; }

        public TriggerOptionsPanelChannelCategoryViewModel ChannelCategoryViewModel { get; }

        public TriggerOptionsPanelTimeCategoryViewModel TimeCategoryViewModel { get; }

        public TriggerOptionsPanelHorizontalCategoryViewModel HorizontalCategoryViewModel { get; }

        public DigitalTriggerViewModel DigitalTriggerViewModel { get; }

        public LogicTriggerViewModel LogicTriggerViewModel { get; }

        public bool DigitalVisible => _settings.EffectiveType == TriggerType.Digital;

        /// <summary>
        /// EffectiveType holds one value, so at most one of DigitalVisible and LogicVisible is
        /// true; for any other type both are false.
        /// </summary>
        public bool LogicVisible => _settings.EffectiveType == TriggerType.Logic;

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The guard keeps a settings change that arrives while the panel is being disposed
            // from raising events on a disposed view model.
            if (!IsDisposed)
            {
                // Both flags are raised for any settings property, not only the type, because the
                // handler does not look at e.PropertyName.
                RaisePropertyChanged(nameof(DigitalVisible));
                RaisePropertyChanged(nameof(LogicVisible));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _settings.PropertyChanged -= OnSettingsPropertyChanged;
                TriggerModeVM.Dispose();
                TriggerSegmentVM.Dispose();
                TriggerTypeVM.Dispose();
                ChannelCategoryViewModel.Dispose();
                TimeCategoryViewModel.Dispose();
                HorizontalCategoryViewModel.Dispose();
                DigitalTriggerViewModel.Dispose();
                LogicTriggerViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
