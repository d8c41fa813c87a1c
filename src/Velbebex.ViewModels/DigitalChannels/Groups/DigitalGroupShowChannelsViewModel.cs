/*
 * Exposes a digital group's ChannelsExpanded flag to the view as two commands, which set it true
 * or false, and two read-only mirrors of it that read the group directly.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// Whether the group's pins are drawn under the group as well.
    /// </summary>
    public class DigitalGroupShowChannelsViewModel : DigitalViewModelBase
    {
        private readonly DigitalGroup _group;

        public DigitalGroupShowChannelsViewModel(DigitalGroup group)
            : base(group)
        {
            _group = group;
            ExpandChannels = new RelayCommand(() => _group.ChannelsExpanded = true);
            CollapseChannels = new RelayCommand(() => _group.ChannelsExpanded = false);
        }

        public ICommand ExpandChannels { get; }

        public ICommand CollapseChannels { get; }

        public bool ChannelsExpanded => _group.ChannelsExpanded;

        /// <summary>
        /// ChannelsCollapsed is always the inverse of ChannelsExpanded, since both read the same
        /// group flag.
        /// </summary>
        public bool ChannelsCollapsed => !_group.ChannelsExpanded;
    }
}
