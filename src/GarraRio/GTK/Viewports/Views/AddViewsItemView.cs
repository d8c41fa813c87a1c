/*
 * Shows one add-view choice as a themed image-and-label button whose label key and image key are
 * both built from the view model's ViewType, and attaches the button to the view model's AddView
 * command.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using GarraRio.GTK.Controls.Themed;
using static GarraRio.GTK.Helpers.Definitions.Dimensions;

namespace GarraRio.GTK.Viewports.Views
{
    public class AddViewsItemView : ThemedImageLabelButton
    {
        private readonly AddViewsItemViewModel vm;

        /// <summary>
        /// For a ViewType of X, the keys become Toolbars.InstrumentsXLabel and
        /// IconsImages.Instruments_X_alpha_216x136.
        /// </summary>
        public AddViewsItemView(AddViewsItemViewModel vm)
            : base(
                "Toolbars.Instruments" + vm.ViewType + "Label",
                "IconsImages.Instruments_" + vm.ViewType + "_alpha_216x136",
                PositionType.Bottom,
                false,
                ImageButtonSize.Width,
                ImageButtonSize.Height,
                Align.Center,
                Align.Center,
                5,
                5,
                "smallFont")
        {
            this.vm = vm;
            //Display what we want
            Rounded = true;

            // Init reads vm.AddView, so the field is assigned first, and Invalidate runs only
            // after the command is attached.
            Init();
            vm.Invalidate();
        }

        private void Init()
        {
            //Attach to command
            Disposable.Add(this.AttachObserver(vm.AddView));

            //Get initial state
            UpdateButtonSelectedStylePerFlag(isSelected: false);
        }
    }
}
