/*
 * Builds one selectable item per channel name once, at construction, and exposes the list for
 * binding. The item's position in the list is the channel index it selects.
 */
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>The channel to import from.</summary>
    public class AwgSelectChannelViewModel : ViewModelBase
    {
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _channels = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public AwgSelectChannelViewModel(AwgChannelImport import)
        {
            var names = import.ChannelNames;
            // When no analog channels are reported, four default names are used, so items 0 to 3
            // still map to channels 0 to 3.
            if (names.Length == 0) names = new[] { "A", "B", "C", "D" };
            for (int i = 0; i < names.Length; i++)
            {
                _channels.Add(new AwgSelectChannelItemViewModel(import, i, names[i]));
            }
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> AvailableChannels => _channels;
    }
}
