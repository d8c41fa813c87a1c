/*
 * Binds a FileTypeAutoCompleteListBoxViewModel to the shared auto-complete list box, supplying a
 * fixed label resource key and fixed base options.
 */
using Velbebex.ViewModels.SaveFileProcess;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    internal sealed class FileTypeAutoCompleteListBox : AutoCompleteListBox
    {
        public FileTypeAutoCompleteListBox(FileTypeAutoCompleteListBoxViewModel viewModel)
            : base(viewModel, "ChannelLabels.ChannelPresetComboBox_Select_Label", false, false,
                         false, false, null, "")
        {
        }
    }
}
