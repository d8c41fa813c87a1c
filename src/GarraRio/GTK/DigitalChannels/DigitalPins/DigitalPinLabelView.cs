/*
 * Shows and edits one digital pin's label in a single text entry, and keeps the entry text and the
 * view model's PinLabel in step in both directions. The entry is built in InitializeLayout before
 * AttachBindings runs, because both binding callbacks dereference labelEntry. Typing raises
 * Changed, which writes PinLabel, and a PinLabel change writes the entry text. Each side compares
 * the values first, so the round trip stops after one pass. The IsValid binding switches the entry
 * between the validLabel and invalidLabel styles supplied by the CSS provider.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using GarraRio.GTK.Controls;
using GarraRioViews;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.DigitalChannels.DigitalPins
{
    public class DigitalPinLabelView : HBox
    {
        private const string LabelCss = "\r\n        .invalidLabel {\r\n          border-color: {{TextBoxErrorBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 2px\r\n        }\r\n\r\n        .validLabel {\r\n          border-color: {{TextBoxEnabledBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 2px\r\n        }\r\n";
        private readonly DigitalPinLabelViewModel viewModel;
        /// <summary>
        /// Created with the field so that it already exists when CreateEntry themes the entry
        /// during construction.
        /// </summary>
        private readonly ThemeCssProvider cssProvider = new ThemeCssProvider("\r\n        .invalidLabel {\r\n          border-color: {{TextBoxErrorBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 2px\r\n        }\r\n\r\n        .validLabel {\r\n          border-color: {{TextBoxEnabledBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 2px\r\n        }\r\n", null);
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private PlaceholderEntry labelEntry;

        public DigitalPinLabelView(DigitalPinLabelViewModel vm)
        {
            this.viewModel = vm;
            this.disposables.Add(this.cssProvider);
            this.InitializeLayout();
            this.AttachBindings();
            // Called after the bindings exist, so any notifications it raises update the entry's
            // text and style.
            vm.Invalidate();
        }

        private void InitializeLayout()
        {
            base.Hexpand = false;
            base.Vexpand = false;
            base.Halign = Align.Start;
            base.Valign = Align.Fill;
            this.labelEntry = this.CreateEntry();
            base.PackStart(this.labelEntry, false, false, 0u);
        }

        private void AttachBindings()
        {
            this.disposables.Add(this.viewModel.AttachMethodUp<DigitalPinLabelViewModel, string>(() => this.viewModel.PinLabel, delegate(string pinLabel)
            {
                // Skipping an equal value avoids a Changed event from the entry, which would
                // otherwise push the same text back into the view model.
                if (this.labelEntry.Text != pinLabel)
                {
                    this.labelEntry.Text = pinLabel;
                }
            }));
            this.disposables.Add(this.viewModel.AttachMethodUp<DigitalPinLabelViewModel, bool>(() => this.viewModel.IsValid, delegate(bool isValid)
            {
                // Each branch removes the opposite class before adding its own, so only one of the
                // two border styles is on the entry at a time.
                if (isValid)
                {
                    this.labelEntry.StyleContext.RemoveClass("invalidLabel");
                    this.labelEntry.StyleContext.AddClass("validLabel");
                    return;
                }
                this.labelEntry.StyleContext.RemoveClass("validLabel");
                this.labelEntry.StyleContext.AddClass("invalidLabel");
            }));
        }

        private PlaceholderEntry CreateEntry()
        {
            // The placeholder is read from PinLabelDefault once, here, and is not bound, so later
            // changes to that default do not show in the entry.
            PlaceholderEntry entry = new PlaceholderEntry
            {
                HeightRequest = 22,
                WidthRequest = 80,
                Halign = Align.Fill,
                Valign = Align.Center,
                Hexpand = true,
                Vexpand = false,
                LocalizePlaceholderText = false,
                PlaceholderText = this.viewModel.PinLabelDefault
            };
            this.disposables.Add(entry);
            entry.Changed += this.OnEntryChanged;
            // Removing the handler is registered as a disposable, so the entry stops writing into
            // the view model once the view is disposed.
            this.disposables.Add(Disposable.Create(delegate 
            {
                entry.Changed -= this.OnEntryChanged;
            }));
            // Picks the starting class from IsValid at creation time. The IsValid binding takes
            // over after that.
            this.cssProvider.ThemeWidget(entry, this.viewModel.IsValid ? "validLabel" : "invalidLabel", false);
            return entry;
        }

        private void OnEntryChanged(object sender, EventArgs e)
        {
            // Only text that differs is written. This is the other half of the loop guard in the
            // PinLabel binding.
            if (this.viewModel.PinLabel != this.labelEntry.Text)
            {
                this.viewModel.PinLabel = this.labelEntry.Text;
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
