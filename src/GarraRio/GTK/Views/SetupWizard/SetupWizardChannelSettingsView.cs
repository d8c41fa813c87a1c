using Gtk;
using Velbebex.ViewModels.SetupWizard.TestSelection;

namespace GarraRio.GTK.Views.SetupWizard
{
    /// <summary>One line of a guided test's summary: how it sets up a channel.</summary>
    public class SetupWizardChannelSettingsView : Label
    {
        public SetupWizardChannelSettingsView(SetupWizardChannelSettingsViewModel viewModel)
        {
            Text = viewModel.Description;
            Halign = Align.Start;
        }
    }
}
