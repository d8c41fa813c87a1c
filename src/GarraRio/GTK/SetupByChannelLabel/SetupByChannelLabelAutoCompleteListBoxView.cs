using Velbebex.ViewModels.SetupByChannelLabel;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.SetupByChannelLabel
{
    /// <summary>
    /// List box for picking a channel label; all behaviour comes from AutoCompleteListBox.
    /// </summary>
    public class SetupByChannelLabelAutoCompleteListBoxView : AutoCompleteListBox
    {
        public SetupByChannelLabelAutoCompleteListBoxView(SetupByChannelLabelAutoCompleteListBoxViewModel viewModel) : base(viewModel)
        {
            // The options panel that shows it gives it no size.
            WidthRequest = 200;
            HeightRequest = 22;
            Valign = Gtk.Align.Start;
        }
    }
}
