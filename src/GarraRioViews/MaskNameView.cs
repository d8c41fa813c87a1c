/*
 * Shows a localized label and a text entry for editing the mask name, keeping the entry and the
 * view model's MaskName in step in both directions. Changes to MaskName or IsValid in the view
 * model reach the entry through SetMaskName and SetValid, and insertions and deletions in the
 * entry's buffer are written back through OnMaskNameChanged. Both directions compare before
 * assigning, so an update does not bounce back from the other side. Validity is shown by swapping
 * the validName and invalidName CSS classes, which differ only in border color.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Masks.OptionsPanel;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;
using static Velbebex.MVVM.GTK.Binding.WidgetBindingSpecExtensions;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRioViews
{
    internal sealed class MaskNameView : Grid
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly MasksOptionsPanelMaskNameViewModel viewModel;
        private Label maskNameLabel;
        private NoClickThroughEntry maskNameEntry;

        public MaskNameView(MasksOptionsPanelMaskNameViewModel vm)
        {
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
            this.Hexpand = true;

            this.maskNameLabel = new Label("MaskNameLabel")
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginTop = 15,
            };
            this.Attach(this.maskNameLabel, 0, 0, 1, 1);

            // A WidthChars of 5 keeps the entry's minimum width small, and Hexpand lets it widen
            // to fill the grid column.
            this.maskNameEntry = new NoClickThroughEntry
            {
                MarginTop = 5,
                HeightRequest = 22,
                Text = string.Empty,
                HasFrame = true,
                Hexpand = true,
                WidthChars = 5
            };
            this.Attach(this.maskNameEntry, 0, 1, 1, 1);

            this.SetupThemes();
        }

        private void SetupThemes()
        {
            // Both providers are kept until the view is disposed, so the invalid-name border can show.
            var provider = new ThemedCssProvider();
            this.disposables.Add(provider);
            // No substitution engine is passed here, unlike the import button's stylesheet; the
            // two classes share every rule except the border color.
            var nameInvalid = new ThemeCssProvider(@"
        .invalidName {
          border-color: {{TextBoxErrorBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 1
        }

        .validName {
          border-color: {{TextBoxEnabledBorderColor}};
          border-style: solid;
          border-width: 1px;
          color: {{MainWindowForegroundColor}};
          font-size: {{$mediumFont}};
          padding: 1
        }
      ", null);
            this.disposables.Add(nameInvalid);
            provider.ThemeWidget(this.maskNameLabel);
            // The entry starts with validName, and SetValid swaps it for invalidName when validity
            // changes.
            nameInvalid.ThemeWidget(this.maskNameEntry, "validName", false);
        }

        private void BindViewModel()
        {
            this.disposables.Add(this.maskNameLabel.Localize("Masks.OptionsPanel.Label.MaskName"));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.MaskName, this.SetMaskName));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsValid, this.SetValid));
            EntryBuffer buffer = this.maskNameEntry.Buffer;
            // The buffer is held in a local so the detach lambdas remove the handlers from the
            // same buffer the attach lambdas used. Typing and deleting raise different buffer
            // events, so both are subscribed and each calls OnMaskNameChanged.
            this.disposables.Add(Observable.FromEventPattern<DeletedTextHandler, DeletedTextArgs>(
                h => buffer.DeletedText += h,
                h => buffer.DeletedText -= h).Subscribe(_ => this.OnMaskNameChanged()));
            this.disposables.Add(Observable.FromEventPattern<InsertedTextHandler, InsertedTextArgs>(
                h => buffer.InsertedText += h,
                h => buffer.InsertedText -= h).Subscribe(_ => this.OnMaskNameChanged()));
            // The initial text is copied into the entry only after both buffer subscriptions are
            // in place.
            this.maskNameEntry.Buffer.Text = this.viewModel.MaskName;
        }

        /// <summary>
        /// The equality check skips the write when the entry already shows n, so a value that came
        /// from the entry does not rewrite the buffer and raise its events again.
        /// </summary>
        private void SetMaskName(string n)
        {
            if (this.maskNameEntry.Buffer.Text != n)
            {
                this.maskNameEntry.Buffer.Text = n;
            }
        }

        /// <summary>
        /// AddClass on a class that is already present changes nothing, so repeated calls with the
        /// same value leave exactly one of the two classes set. For example, SetValid(false) on an
        /// entry with validName removes it and adds invalidName, which draws the border in
        /// TextBoxErrorBorderColor.
        /// </summary>
        private void SetValid(bool isValid)
        {
            if (isValid)
            {
                if (this.maskNameEntry.StyleContext.HasClass("invalidName"))
                {
                    this.maskNameEntry.StyleContext.RemoveClass("invalidName");
                }

                this.maskNameEntry.StyleContext.AddClass("validName");
            }
            else
            {
                if (this.maskNameEntry.StyleContext.HasClass("validName"))
                {
                    this.maskNameEntry.StyleContext.RemoveClass("validName");
                }

                this.maskNameEntry.StyleContext.AddClass("invalidName");
            }
        }

        /// <summary>
        /// Copies the entry text into MaskName only when it differs, so text just pushed in by
        /// SetMaskName is not assigned back to the view model.
        /// </summary>
        private void OnMaskNameChanged()
        {
            if (this.viewModel.MaskName != this.maskNameEntry.Buffer.Text)
            {
                this.viewModel.MaskName = this.maskNameEntry.Buffer.Text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
