/*
 * Deletes a digital group from the channel settings model, then closes the options panel through
 * the service if one is registered.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// Deletes the group and closes its options panel.
    /// </summary>
    public class DigitalGroupDeleteViewModel : ViewModelBase
    {
        public DigitalGroupDeleteViewModel(ChannelSettingsModel model, DigitalGroup group)
        {
            DeleteCommand = new RelayCommand(() =>
            {
                // The group is deleted first. If no panel service is registered, only the deletion
                // happens.
                model.DeleteDigitalGroup(group);
                if (VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
                    VelbebexIoC.Default.Resolve<IOptionsPanelService>().Close();
            });
        }

        public ICommand DeleteCommand { get; }
    }
}
