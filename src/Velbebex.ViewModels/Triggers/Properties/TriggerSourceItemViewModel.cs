/*
 * Represents one named trigger source as a choice item. Its Select command writes the name into
 * the shared TriggerSettings.Source, and selection and enablement are read back from those
 * settings on every access rather than stored, so all items sharing the settings agree on which
 * one is selected.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// One trigger source button: the channel name, selected while it is the trigger source.
    /// </summary>
    public class TriggerSourceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly TriggerSettings _settings;
        private readonly string _name;

        public TriggerSourceItemViewModel(TriggerSettings settings, string name)
        {
            _settings = settings;
            _name = name;
            _select = new RelayCommand(() => _settings.Source = _name);
        }

        private readonly ICommand _select;

        public override string Name => _name;

        /// <summary>
        /// An exact string comparison, so only the item whose name equals Source reports itself
        /// selected.
        /// </summary>
        public override bool IsSelected => _settings.Source == _name;

        public override bool IsEnabled => _settings.IsAvailable;

        public override ICommand Select => _select;
    }
}
