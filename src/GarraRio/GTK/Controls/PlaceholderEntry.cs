/*
 * Wraps a GTK entry so that, while it holds no user text, it shows a placeholder string in a
 * dimmer style and reports its text as empty. The entry's insert and delete signals switch between
 * placeholder mode and user-text mode. A formatting flag stops those handlers from reacting to the
 * text swaps the control makes itself. While the placeholder shows, cursor moves, clicks and focus
 * changes keep the caret at the start. The placeholder can be localized and is refreshed when the
 * culture changes, and the CSS is rebuilt when the font size changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.GTK.Controls
{
    public class PlaceholderEntry : Box
    {
        /// <summary>
        /// Holds the culture subscription, every signal unsubscription and the theme provider, so
        /// one Dispose releases all of them.
        /// </summary>
        private readonly CompositeDisposable disposables;

        /// <summary>
        /// Resolved from the IoC container when the control is constructed, before the constructor
        /// body runs.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        private string placeholderText;
        private bool localizePlaceholderText;
        private string localizedPlaceholderText;
        private bool isPlaceholderVisible;
        /// <summary>
        /// True only while ShowPlaceholder or ShowUserText replaces the entry text. The insert and
        /// delete handlers return early while it is set, so the replacement neither starts another
        /// swap nor reaches subscribers.
        /// </summary>
        private bool isFormatting;
        /// <summary>
        /// Set by SelectAllText so that the next focus-out pulls focus back once; OnFocusOut clears
        /// it.
        /// </summary>
        private bool hasFocusChanged;
        private NoClickThroughEntry entry;

        private double fontSize;

        private ThemeCssProvider entryTheme;


        public PlaceholderEntry()
            : base(Orientation.Vertical, 0)
        {
            fontSize = FontSizeVariables.FixedTextMaxFontSize;
            // The collection must exist before SetupEntry and SetupStyle run, because both add
            // their unsubscriptions and theme to it.
            disposables = new CompositeDisposable(
                localizer.CultureChanged.Subscribe(CultureInfoChanged));
            SetupEntry();
            SetupStyle();
            // No placeholder text is set yet, so the entry starts empty but already in placeholder
            // mode and style.
            ShowPlaceholder();
        }

        public event EventHandler Changed;

        public event TextInsertedHandler TextInserted;

        public event TextDeletedHandler TextDeleted;

        /// <summary>
        /// Hides the inherited key-press event, so subscribers receive the inner entry's key
        /// presses with this control as sender.
        /// </summary>
        public new event KeyPressEventHandler KeyPressEvent;

        public void SelectAllText()
        {
            // Text reads empty while the placeholder shows, so nothing is selected in that case
            // either.
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            // Marks that focus was requested here, so OnFocusOut grabs it back on the next
            // focus-out.
            hasFocusChanged = true;
            entry.SelectRegion(0, Text.Length);
            GrabFocus();
        }

        public string PlaceholderText
        {
            get
            {
                return placeholderText;
            }
            set
            {
                placeholderText = value;
                UpdatePlaceholderText();
            }
        }

        public bool LocalizePlaceholderText
        {
            get
            {
                return localizePlaceholderText;
            }
            set
            {
                localizePlaceholderText = value;
                UpdatePlaceholderText();
            }
        }

        public string Text
        {
            get
            {
                // Hides the placeholder from callers: while it shows, Text is empty even though
                // the entry holds the placeholder string.
                return isPlaceholderVisible
                    ? string.Empty
                    : entry.Text;
            }

            set
            {
                // Unlike the internal swaps, this does not set the formatting flag. The insert and
                // delete handlers therefore see the change, pick the mode from it and notify
                // subscribers.
                SetEntryText(value);
            }
        }

        public double FontSize
        {
            get
            {
                return fontSize;
            }

            set
            {
                fontSize = value;
                // Reloads the CSS from GetThemeTemplate so the new size reaches every style class
                // in it.
                entryTheme.LoadCss(GetThemeTemplate());
            }
        }

        /// <summary>
        /// ConnectBefore runs this handler ahead of the entry's default key handling, so
        /// subscribers see each key before the entry acts on it.
        /// </summary>
        [GLib.ConnectBefore]
        private void EntryKeyPressEvent(object o, KeyPressEventArgs args)
        {
            KeyPressEvent?.Invoke(this, args);
        }

        /// <summary>
        /// Shared by the cursor-move, button press and release, and focus handlers. While the
        /// placeholder shows, it collapses the selection to position 0, so the caret cannot sit
        /// inside the placeholder and the placeholder cannot be selected.
        /// </summary>
        private void UpdateCaretPosition(object o, EventArgs args)
        {
            if (isPlaceholderVisible)
            {
                ResetCaretPosition();
            }
        }

        private void ResetCaretPosition()
        {
            entry.SelectRegion(0, 0);
        }

        protected override void OnFocusGrabbed()
        {
            entry.GrabFocus();
        }

        private void UpdatePlaceholderText()
        {
            // With localization on, placeholderText is used as a resource key; otherwise it is
            // shown as given. The result is cached for ShowPlaceholder to reuse.
            localizedPlaceholderText = LocalizePlaceholderText ? localizer.GetString(placeholderText) : placeholderText;
            // Only a visible placeholder is rewritten; user text stays untouched and picks up the
            // new string the next time the placeholder is shown.
            if (isPlaceholderVisible)
            {
                ShowPlaceholder();
            }
        }

        private void ShowPlaceholder()
        {
            isPlaceholderVisible = true;
            isFormatting = true;
            SetEntryText(localizedPlaceholderText);
            isFormatting = false;
            UpdatePlaceholderStyle();
        }

        private void ShowUserText(string text)
        {
            // Replaces the whole entry content with the given text, so the placeholder string is
            // dropped rather than kept beside it.
            isPlaceholderVisible = false;
            isFormatting = true;
            SetEntryText(text);
            isFormatting = false;
            UpdatePlaceholderStyle();
        }

        private void SetEntryText(string text)
        {
            // A null text, such as a placeholder that was never set, becomes an empty string.
            entry.Text = text ?? string.Empty;
        }

        private void EntryTextDeleted(object o, TextDeletedArgs args)
        {
            if (isFormatting)
            {
                return;
            }

            // Any deletion while the placeholder shows, or one that leaves the entry empty,
            // switches to placeholder mode and rewrites the placeholder string.
            if (isPlaceholderVisible || string.IsNullOrEmpty(entry.Text))
            {
                ShowPlaceholder();
            }

            TextDeleted?.Invoke(this, args);
        }

        private void EntryTextInserted(object o, TextInsertedArgs args)
        {
            if (isFormatting)
            {
                return;
            }

            // The first non-empty insertion into a placeholder replaces it: typing "a" over the
            // placeholder leaves the entry holding just "a" in normal style.
            if (isPlaceholderVisible && !string.IsNullOrEmpty(args.NewText))
            {
                ShowUserText(args.NewText);
            }
            else if (string.IsNullOrEmpty(entry.Text))
            {
                // An insertion that leaves the entry empty puts the placeholder back.
                ShowPlaceholder();
            }

            // Subscribers get each user insertion with the original arguments, after the mode has
            // been settled.
            TextInserted?.Invoke(this, args);
        }

        private void EntryChanged(object o, EventArgs args)
        {
            Changed?.Invoke(this, args);
        }

        private void CultureInfoChanged(CultureInfo newCultureInfo)
        {
            UpdatePlaceholderText();
        }

        private string GetThemeTemplate()
        {
            // Interpolation fills in only the font size. Each quadruple brace becomes a double
            // brace in the output, which leaves names such as {{MainWindowForegroundColor}} and
            // {{$disabled}} in the CSS. A size of 14, for example, yields "font-size: 14px".
            return $@"
    .entry_normal {{
      border-color: {{{{TextBoxEnabledBorderColor}}}};
      border-style: solid;
      color: {{{{MainWindowForegroundColor}}}};
      font-size: {fontSize}px;
    }}

    .entry_normal:{{{{$disabled}}}} {{
      border-color: {{{{TextBoxEnabledBorderColor}}}};
      border-style: solid;
      color: {{{{PlaceholderTextBoxForegroundColor}}}};
      font-size: {fontSize}px;
    }}

    .entry_show_placeholder {{
      border-color: {{{{TextBoxEnabledBorderColor}}}};
      border-style: solid;
      color: {{{{PlaceholderTextBoxForegroundColor}}}};
      font-size: {fontSize}px;
    }}";
        }

        private void SetupEntry()
        {
            entry = new NoClickThroughEntry
                    {
                        Hexpand = true,
                        Vexpand = true,
                        WidthChars = 0,
                    };

            Add(entry);

            entry.Changed += EntryChanged;
            // Each subscription is paired with a disposable that removes it, so disposing the
            // control detaches every handler from the entry.
            disposables.Add(Disposable.Create(() => entry.Changed -= EntryChanged));
            entry.TextInserted += EntryTextInserted;
            disposables.Add(Disposable.Create(() => entry.TextInserted -= EntryTextInserted));
            entry.TextDeleted += EntryTextDeleted;
            disposables.Add(Disposable.Create(() => entry.TextDeleted -= EntryTextDeleted));
            entry.MoveCursor += UpdateCaretPosition;
            disposables.Add(Disposable.Create(() => entry.MoveCursor -= UpdateCaretPosition));
            entry.ButtonPressEvent += UpdateCaretPosition;
            disposables.Add(Disposable.Create(() => entry.ButtonPressEvent -= UpdateCaretPosition));
            entry.ButtonReleaseEvent += UpdateCaretPosition;
            disposables.Add(Disposable.Create(() => entry.ButtonReleaseEvent -= UpdateCaretPosition));
            entry.FocusInEvent += UpdateCaretPosition;
            disposables.Add(Disposable.Create(() => entry.FocusInEvent -= UpdateCaretPosition));
            entry.FocusGrabbed += UpdateCaretPosition;
            disposables.Add(Disposable.Create(() => entry.FocusGrabbed -= UpdateCaretPosition));
            entry.KeyPressEvent += EntryKeyPressEvent;
            disposables.Add(Disposable.Create(() => entry.KeyPressEvent -= EntryKeyPressEvent));
            entry.FocusOutEvent += OnFocusOut;
            disposables.Add(Disposable.Create(() => entry.FocusOutEvent -= OnFocusOut));
        }

        /// <summary>
        /// After SelectAllText, the first focus-out is answered by grabbing focus back. The flag is
        /// then cleared so that later focus-outs are left alone.
        /// </summary>
        private void OnFocusOut(object o, FocusOutEventArgs args)
        {
            if (hasFocusChanged)
            {
                GrabFocus();
                hasFocusChanged = false;
            }
        }

        private void SetupStyle()
        {
            // Uses the same brace escaping as GetThemeTemplate; this first sheet also styles the
            // selected state and the entry's selection colours.
            var entryStyle = $@"
    .entry_normal {{
      border-color: {{{{TextBoxEnabledBorderColor}}}};
      border-style: solid;
      color: {{{{MainWindowForegroundColor}}}};
      font-size: {fontSize}px;
    }}

    .entry_show_placeholder {{
      border-color: {{{{TextBoxEnabledBorderColor}}}};
      border-style: solid;
      color: {{{{PlaceholderTextBoxForegroundColor}}}};
      font-size: {fontSize}px;
    }}

    .entry_normal:selected {{
      background-color: {{{{TextBoxEnabledBorderColor}}}};
      color: {{{{CalculatorTextBoxFontColor}}}};
    }}

    entry selection {{
      background-color: {{{{TextBoxEnabledBorderColor}}}};
      color: {{{{MainWindowBackgroundColor}}}};
    }}

    .entry_normal:{{{{$disabled}}}} {{
      background-color: {{{{TextBoxEnabledBorderColor}}}};
      color: {{{{PlaceholderTextBoxForegroundColor}}}};
    }}";

            var entrySubstitutionEngine =
                new VariableSubstitutionEngine();
            // Defines the $disabled variable used in the selectors. One mapping is tied to GTK
            // 3.18 and gives the insensitive state name; a version-less mapping gives "disabled".
            entrySubstitutionEngine.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled"),
                });

            entryTheme = new ThemeCssProvider(entryStyle, entrySubstitutionEngine);
            disposables.Add(entryTheme);

            // The entry starts with the entry_normal class, and UpdatePlaceholderStyle swaps it
            // for entry_show_placeholder as the mode changes.
            entryTheme.ThemeWidget(entry, "entry_normal", false);
        }

        /// <summary>
        /// Keeps exactly one of the two style classes on the entry to match the mode; the HasClass
        /// checks stop a class being added twice. Does nothing if the entry has no style context.
        /// </summary>
        private void UpdatePlaceholderStyle()
        {
            if (entry.StyleContext == null)
            {
                return;
            }

            if (isPlaceholderVisible)
            {
                if (entry.StyleContext.HasClass("entry_normal"))
                {
                    entry.StyleContext.RemoveClass("entry_normal");
                }

                if (!entry.StyleContext.HasClass("entry_show_placeholder"))
                {
                    entry.StyleContext.AddClass("entry_show_placeholder");
                }
            }
            else
            {
                if (entry.StyleContext.HasClass("entry_show_placeholder"))
                {
                    entry.StyleContext.RemoveClass("entry_show_placeholder");
                }

                if (!entry.StyleContext.HasClass("entry_normal"))
                {
                    entry.StyleContext.AddClass("entry_normal");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Releases the culture subscription, the theme provider and all entry handlers.
                disposables.Dispose();
            }
        }
    }
}
