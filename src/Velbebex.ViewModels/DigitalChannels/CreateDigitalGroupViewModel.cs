/*
 * Creates a new digital group through the channel settings model and records it as LastCreated. If
 * an options panel service is registered, it then shows a panel for choosing that group's pins.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// Creates a digital group and opens its options panel to pick its pins.
    /// </summary>
    public class CreateDigitalGroupViewModel : ViewModelBase
    {
        private readonly ChannelSettingsModel _model;

        public CreateDigitalGroupViewModel(ChannelSettingsModel model)
        {
            _model = model;
            CreateGroupCommand = new RelayCommand(Create);
        }

        public ICommand CreateGroupCommand { get; }

        /// <summary>The group created last.</summary>
        public DigitalGroup LastCreated { get; private set; }

        private void Create()
        {
            // The group is created and recorded before the panel is shown, so it exists even when
            // no panel service is registered.
            LastCreated = _model.CreateDigitalGroup();
            // With no service registered, the group is still created but no panel opens.
            if (VelbebexIoC.Default.IsRegistered<IOptionsPanelService>())
                VelbebexIoC.Default.Resolve<IOptionsPanelService>().Show(new DigitalGroupOptionsPanelViewModel(_model, LastCreated));
        }
    }
}
