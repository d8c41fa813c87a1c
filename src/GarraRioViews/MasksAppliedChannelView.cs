/*
 * Shows the applied-channel chooser: a localized caption above a choice control built from the
 * view model's MasksSources, with the whole box sensitive only while the view model reports
 * IsAvailable. The width passed in is stored before SetupUI runs, because the item width is
 * derived from it.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Masks.OptionsPanel;
using static System.Linq.Enumerable;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;

namespace GarraRioViews
{
    internal sealed class MasksAppliedChannelView : VBox
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly MasksOptionsPanelAppliedChannelViewModel viewModel;
        private Label channelLabel;
        private SynchronizedChoiceWrappingMultiStateControl channel;

        public MasksAppliedChannelView(MasksOptionsPanelAppliedChannelViewModel vm, int width)
        {
            this.WidthRequest = width;
            this.viewModel = vm;
            this.SetupUI();
            this.BindViewModel();
            this.viewModel.Invalidate();
        }

        private void SetupUI()
        {
            this.Valign = Align.Center;
            this.Vexpand = false;
            this.Halign = Align.Fill;
            this.Hexpand = false;

            this.channelLabel = new Label("SourceLabel")
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginTop = 15,
                MarginBottom = 5
            };

            // The requested width is split by integer division by 4, matching the 4 passed to the
            // control. For a width of 190 each item gets 47 pixels, so 2 pixels are left over.
            int itemWidth = WidthRequest / 4;
            this.channel = new SynchronizedChoiceWrappingMultiStateControl(
                itemWidth,
                22,
                4,
                this.viewModel.MasksSources);
            this.disposables.Add(this.channel);

            ThemedCssProvider povoder = new ThemedCssProvider();
            this.disposables.Add(povoder);
            povoder.ThemeWidget(this.channelLabel);
            // The control gets its font size from a style class, not from the provider used for
            // the label.
            this.channel.StyleContext.AddClass("velbebex_medium_font_size");

            this.PackStart(this.channelLabel, false, false, 0);
            this.PackStart(this.channel, false, false, 0);
        }

        private void BindViewModel()
        {
            // The box's Sensitive property is tied to IsAvailable. GTK sensitivity passes down to
            // children, so the label and the control are disabled together.
            this.disposables.Add(this.AttachPropertyUp(this.viewModel, () => this.Sensitive, () => this.viewModel.IsAvailable));

            this.disposables.Add(this.channelLabel.Localize("Masks.OptionsPanel.AppliedChannel"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
