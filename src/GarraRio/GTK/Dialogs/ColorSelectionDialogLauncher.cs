/*
 * Shows a modal GTK colour selection dialog for a colour-picker view model. It seeds the dialog
 * with the model's previous and current colours and blocks in Run until the user responds. Only an
 * OK response hands the chosen colour back through SetColourOnClose. The dialog is disposed when
 * the method returns.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Velbebex.ViewModels.Dialogs.ColorPicker;
using Velbebex.Services.Dialogs;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.Common.Types.Drawing;

using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Dialogs;
using GarraRio.GTK.Helpers.Converters;

namespace GarraRio.GTK.Dialogs
{
    public static class ColorSelectionDialogLauncher
    {
        public static void Show(Window parentWindow, ColorPickerViewModel viewModel)
        {
            using (var dialog = new ColorSelectionDialog(""))
            {
                dialog.TransientFor = parentWindow;
                dialog.ColorSelection.SetPreviousRgba(GtkConverters.ConvertColor(viewModel.PreviousColor));
                dialog.ColorSelection.CurrentRgba = GtkConverters.ConvertColor(viewModel.CurrentColor);
                dialog.ColorSelection.HasPalette = true;

                // Any response other than Ok, including closing the window, leaves the view model
                // unchanged.
                ResponseType response = (ResponseType)dialog.Run();

                if (response == ResponseType.Ok)
                {
                    var result = GtkConverters.ConvertColor(dialog.ColorSelection.CurrentRgba);
                    viewModel.SetColourOnClose(result);
                }
            }
        }
    }
}
