/*
 * Shows an action's editable name as a label above a text entry and keeps the entry synced both
 * ways with the view model. Changes to Name are pushed into the entry, and each edit in the entry
 * is written back to Name. The view model's IsValid flag chooses which of two CSS classes, valid
 * or invalid, frames the entry. Everything created or subscribed goes into one composite
 * disposable, so disposing the widget removes the children, styles, bindings and Changed handler
 * together.
 */
using System;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions;
using GarraRioViews;

namespace GarraRio.GTK.Actions
{
    public class ActionNameView : Grid
    {
        private Label _nameLabel;
        private Entry _displayEntry;
        private readonly ActionNameViewModel _displayEntryViewModel;
        /// <summary>
        /// CSS for the entry's two states, with double-brace tokens that this class passes through
        /// unchanged. The class names here must match the names used in AttachCssStyleProperties
        /// and ApplyErrorClass, so renaming one means renaming all three.
        /// </summary>
        private const string TextBoxStyle = "\r\n@define-color invalid_border_color {{TextBoxErrorBorderColor}};\r\n@define-color valid_border_color {{TextBoxEnabledBorderColor}};\r\n@define-color foreground_color {{MainWindowForegroundColor}};\r\n\r\n.invalid {\r\n  border-color: @invalid_border_color;\r\n  border-style: solid;border-width: 1px;\r\n  color: @foreground_color;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px\r\n}\r\n\r\n.valid {\r\n  border-color: @valid_border_color;\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  color: @foreground_color;\r\n  font-size: {{$mediumFont}};\r\n  padding: 2px\r\n}";

        private readonly System.Reactive.Disposables.CompositeDisposable _disposables =
            new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// The view model is stored before Create runs because the styling step inside Create reads
        /// its IsValid flag.
        /// </summary>
        public ActionNameView(ActionNameViewModel vm)
        {
            _displayEntryViewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            Valign = Align.Start;
            Vexpand = true;
            Halign = Align.Fill;
            Hexpand = true;

            MarginBottom = 15;

            _nameLabel = new Label
            {
                HeightRequest = 15,
                MarginBottom = 5,
                Halign = Align.Start,
                Valign = Align.End
            };
            _displayEntry = new NoClickThroughEntry()
            {
                HeightRequest = 22,
                Hexpand = true,
                Vexpand = false,
                Halign = Align.Fill,
                Valign = Align.Fill,
                HasFrame = true,
                WidthChars = 5
            };

            _disposables.Add(_nameLabel);
            _disposables.Add(_displayEntry);

            // The label goes in row 0 and the entry below it in row 1 of a single column.
            Attach(_nameLabel, 0, 0, 1, 1);
            Attach(_displayEntry, 0, 1, 1, 1);

            AttachCssStyleProperties();
        }

        private void AttachCssStyleProperties()
        {
            var cssProperties = new ThemedCssProvider();
            // The entry's first class comes from IsValid as it stands at construction; later
            // changes reach the entry only through ApplyErrorClass.
            var cssProperty = new ThemeCssProvider(TextBoxStyle, null);
            _disposables.Add(cssProperties);
            _disposables.Add(cssProperty);
            cssProperties.ThemeWidget(_nameLabel);
            cssProperty.ThemeWidget(
                _displayEntry,
                _displayEntryViewModel.IsValid
                    ? "valid"
                    : "invalid"
            );
        }

        private void Attach()
        {
            _disposables.Add(_nameLabel.Localize("CommonTerms.Name"));
            // Name drives the entry text and IsValid drives the border class. The Detach call is
            // wrapped in a disposable so the Changed handler is removed when the composite is
            // disposed.
            _disposables.Add(_displayEntryViewModel.AttachMethodUp(() => _displayEntryViewModel.Name, DisplayEntryText));
            _disposables.Add(_displayEntryViewModel.AttachMethodUp(() => _displayEntryViewModel.IsValid, ApplyErrorClass));
            _displayEntry.Changed += DisplayEntry_Changed;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(Detach));

            // Pushes the current Name into the entry once, after wiring. Changed is already hooked
            // at this point, so this also writes the same text back to Name.
            DisplayEntryText(_displayEntryViewModel.Name);
        }

        private void DisplayEntryText(string text)
        {
            _displayEntry.Text = text;
        }

        private void DisplayEntry_Changed(object sender, EventArgs e)
        {
            _displayEntryViewModel.Name = _displayEntry.Text;
        }

        /// <summary>
        /// Removes the opposite class before adding the new one so the entry never has valid and
        /// invalid at the same time.
        /// </summary>
        private void ApplyErrorClass(bool isValid)
        {
            if (isValid)
            {
                _displayEntry.StyleContext.RemoveClass("invalid");
                _displayEntry.StyleContext.AddClass("valid");
            }
            else
            {
                _displayEntry.StyleContext.RemoveClass("valid");
                _displayEntry.StyleContext.AddClass("invalid");
            }
        }

        /// <summary>
        /// The composite is released only on a managed dispose; base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void Detach()
        {
            _displayEntry.Changed -= DisplayEntry_Changed;
        }
    }
}
