/*
 * Shows one instrument choice as a rounded, selectable image button, optionally overlaid with a
 * small beta badge. The constructor builds the widgets, then wires the bindings, then calls
 * Invalidate on the view model. The button's selected state starts from the view model and is kept
 * in step by an IsSelected observer. Every widget and binding goes into one CompositeDisposable,
 * which is released when the grid is disposed with disposing set.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Instruments;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Instruments
{
    // ReSharper disable once InconsistentNaming
    public class InstrumentsSelectionItemView : Grid
    {
        private readonly InstrumentsSelectionItemViewModel viewModel;
        /// <summary>
        /// Resolved from the default IoC container when the view is constructed; it supplies the
        /// beta badge image.
        /// </summary>
        private readonly Localizer localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private ThemedImageLabelButton imageButton;

        public InstrumentsSelectionItemView(InstrumentsSelectionItemViewModel vm)
        {
            viewModel = vm;
            CreateWidgetLayout();
            CreateBindings();
            viewModel.Invalidate();
        }

        private void CreateWidgetLayout()
        {
            // The label and image resource keys are built from viewModel.Instrument, so each
            // instrument maps to its own pair of entries.
            this.imageButton = new ThemedImageLabelButton(
                $"Toolbars.Instruments{viewModel.Instrument}Label",
                $"IconsImages.Instruments_{viewModel.Instrument}_alpha_216x136",
                PositionType.Bottom,
                false,
                Dimensions.ImageButtonSize.Width,
                Dimensions.ImageButtonSize.Height,
                Align.Center,
                Align.Center,
                5,
                5,
                "smallFont")
            {
                IsSelected = viewModel.IsSelected,
                Rounded = true
            };
            disposables.Add(this.imageButton);

            if (viewModel.IsBeta)
            {
                // The badge shares grid cell (0,0) with the button and is pinned to its top-right
                // corner; the localized resource bytes are decoded into a 22×22 pixbuf.
                var icon = new Image
                {
                    Halign = Align.End,
                    Valign = Align.Start,
                    HeightRequest = 22,
                    Pixbuf = new Gdk.Pixbuf(
                        localizer.GetObject("IconsImages.BetaIcon_100x100") as byte[], 22, 22),
                    Margin = 2
                };
                disposables.Add(icon);
                Attach(icon, 0, 0, 1, 1);
            }
            
            Attach(imageButton, 0, 0, 1, 1);
        }

        private void CreateBindings()
        {
            // Clicks go to viewModel.Select, and IsSelected changes flow back to the button
            // through OnIsSelectedChanged.
            disposables.Add(this.imageButton.AttachObserver(viewModel.Select));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsSelected, (isSelected) => OnIsSelectedChanged(isSelected)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.disposables.Dispose();

            base.Dispose(disposing);
        }

        private void OnIsSelectedChanged(bool isSelected)
        {
            this.imageButton.IsSelected = isSelected;
        }
    }
}
