using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// One source in the add-source popup: toggling it includes it in the logic trigger or leaves it out.
    /// </summary>
    public class LogicTriggerSourceItemViewModel : TriggerSettingsViewModelBase
    {
        public LogicTriggerSourceItemViewModel(TriggerSettings settings, string channelName) : base(settings)
        {
            ChannelName = channelName;
            Toggle = new RelayCommand(() => Settings.SetLogicSourceIncluded(ChannelName, !Included));
        }

        public string ChannelName { get; }

        public bool Included => Settings.LogicSources.Any(s => s.Name == ChannelName && s.Included);

        public ICommand Toggle { get; }
    }
}
