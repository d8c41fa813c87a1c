/*
 * Turns a digital group's trace on or off by writing Enabled on the group. The two flags read the
 * group each time, so they stay opposite.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// Switches the group's trace on or off.
    /// </summary>
    public class DigitalGroupEnableViewModel : DigitalViewModelBase
    {
        private readonly DigitalGroup _group;

        public DigitalGroupEnableViewModel(DigitalGroup group)
            : base(group)
        {
            _group = group;
            Enable = new RelayCommand(() => _group.Enabled = true);
            Disable = new RelayCommand(() => _group.Enabled = false);
        }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        /// <summary>
        /// Read from the group on every get, so IsEnabled and IsDisabled always disagree.
        /// </summary>
        public bool IsEnabled => _group.Enabled;

        public bool IsDisabled => !_group.Enabled;
    }
}
