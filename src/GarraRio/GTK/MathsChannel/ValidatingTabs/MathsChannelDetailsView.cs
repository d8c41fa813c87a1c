/*
 * Builds the details tab of the maths channel editor and keeps it in two-way sync with a
 * MathsChannelDetailsViewModel. The constructor builds the widget tree, applies the theme CSS,
 * then wires bindings, and only then asks the view model to invalidate so its current values reach
 * widgets that are already bound. Entry buffer events push typed text into the view model, and
 * view model property changes write back into the entries. Equality checks, plus a flag on the
 * units path, stop those two directions from feeding each other. Two CompositeDisposable
 * collections own the text-event subscriptions and the widgets and bindings, and both are released
 * in Dispose.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.MathsChannel.ValidatingTabs
{
    public class MathsChannelDetailsView : VBox
    {
        /// <summary>
        /// Style classes for the entries. SetValidationEntryStyle swaps "valid" and "invalid" on
        /// the name entry, and InitialiseTheme gives the units entry "valid" and the name entry
        /// "name_entry".
        /// </summary>
        private const string EntryVelbebexButtonCss = "\r\n        .invalid {\r\n          border-color: {{CalculatorTextBoxErrorColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          font-size: {{$mediumFont}};\r\n        }\r\n\r\n        .valid {\r\n          border-color: {{ButtonNormalBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          font-size: {{$mediumFont}};\r\n          padding: 1\r\n        }\r\n\r\n        .disabled {\r\n          border-color: {{ButtonDisabledBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          font-size: {{$mediumFont}};\r\n          padding: 1\r\n        }\r\n\r\n        .name_entry {\r\n          color: {{TextBoxFontColor}};\r\n        }";

        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly MathsChannelDetailsViewModel _viewModel;
        /// <summary>
        /// Holds only the buffer text-event subscriptions made in SetUpBindings. It is disposed
        /// before _propertyDisposables, so no handler runs against widgets that are being torn
        /// down.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        /// <summary>
        /// Owns every widget built here, plus the theme provider, the localisation subscriptions
        /// and the view model bindings.
        /// </summary>
        private readonly CompositeDisposable _propertyDisposables;

        private FixedButton _resetButton;
        private FixedSizedTextBox _resetButtonLabel;
        private ThemedSlider _themedSlider;
        private Box _entryBox;
        private ThemeCssProvider _theme;     // Handles themeing
        private Label _channelNameLabel;
        private NoClickThroughEntry _channelNameEntry;
        private Label _channelColourLabel;
        private ColorSelectControl<MathsChannelDetailsViewModel> _channelColourSelect;
        private Label _unitsLabel;
        private NoClickThroughEntry _unitsEntry;
        private Label _useSIPrefixLabel;
        private ButtonPanel<MathsChannelDetailsViewModel> _useSIPrefixStateButton;

        public MathsChannelDetailsView(MathsChannelDetailsViewModel viewModel)
        {
            // Fields are assigned before Initialize, because every builder method adds to these
            // collections and reads _viewModel.
            this._viewModel = viewModel;
            _disposables = new CompositeDisposable();
            _propertyDisposables = new CompositeDisposable();

            Initialize();
            // Runs after Initialize, so the AttachMethodUp handlers already exist and receive the
            // view model's current ChannelName, IsChannelNameValid and Units.
            _viewModel.Invalidate();
        }

        /// <summary>
        /// Order matters. CreateSlider must run before the rows are added, because it creates
        /// _entryBox. InitialiseTheme and SetUpBindings must run after all rows exist, because they
        /// reach the labels and entries through fields that the row builders assign.
        /// </summary>
        private void Initialize()
        {
            SetDisplayAttributes();
            CreateSlider();
            _entryBox.Add(TopRow());
            _entryBox.Add(FullRow());

            // The range section's view is resolved from the runtime type of the nested view model
            // and added as the last block under the two rows.
            var maxSampleRateView = _viewLocator.CreateView(_viewModel.MathsChannelRangeViewModel.GetType(),
                _viewModel.MathsChannelRangeViewModel) as Widget;
            if (maxSampleRateView != null)
            {
                // Clears the left margin so the range block lines up with the rows above it.
                maxSampleRateView.MarginLeft = 0;
            }

            _entryBox.Add(maxSampleRateView);
            _propertyDisposables.Add(maxSampleRateView);

            InitialiseTheme();
            SetUpBindings();
        }

        private void SetDisplayAttributes()
        {
            Homogeneous = false;
            Valign = Align.Fill;
            MarginLeft = 10;
            Vexpand = true;
        }

        /// <summary>
        /// Nests a vertical _entryBox inside a ThemedSlider that fills this view, so all entry rows
        /// sit inside the slider.
        /// </summary>
        private void CreateSlider()
        {
            // set up the slider box
            _themedSlider = new ThemedSlider(true, false, false)
            {
                Vexpand = true,
                Hexpand = true,
                Valign = Align.Fill,
                Halign = Align.Fill,
                MarginBottom = 5
            };
            _propertyDisposables.Add(_themedSlider);


            // This will hold all of the entry details
            _entryBox = new Box(Orientation.Vertical, 0)
            {
                Valign = Align.Fill,
                Vexpand = true
            };
            _propertyDisposables.Add(_entryBox);
            _themedSlider.Add(_entryBox);

            // fit the main slider box into this view.
            Add(_themedSlider);
        }

        /// <summary>
        /// First row: the name column, then the colour column, laid out left to right with a
        /// 6-pixel gap.
        /// </summary>
        private Widget TopRow()
        {
            var hBox = new HBox(false, 0)
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Spacing = 6
            };
            _propertyDisposables.Add(hBox);

            hBox.Add(PopulateNameRowBox());
            hBox.Add(PopulateColourRowBox());
            return hBox;
        }

        /// <summary>
        /// Each column follows the same pattern: a 15-pixel label with a 15-pixel top margin, then
        /// a 92-pixel-wide, 22-pixel-high control. This keeps the columns of both rows the same
        /// width and their controls at the same height.
        /// </summary>
        private Widget PopulateNameRowBox()
        {
            var vBox = new VBox(false, 0)
            {
                Halign = Align.Start
            };

            _propertyDisposables.Add(vBox);

            _channelNameLabel = new Label()
            {
                HeightRequest = 15,
                Halign = Align.Start,
                MarginTop = 15
            };
            _propertyDisposables.Add(_channelNameLabel);

            vBox.Add(_channelNameLabel);

            _channelNameEntry = new NoClickThroughEntry
            {
                Halign = Align.Start,
                WidthChars = 5,
                WidthRequest = 92,
                HeightRequest = 22,
                MarginTop = 5
            };

            _propertyDisposables.Add(_channelNameEntry);

            vBox.Add(_channelNameEntry);

            return vBox;
        }

        private Widget PopulateColourRowBox()
        {
            var vBox = new VBox(false, 0);
            _propertyDisposables.Add(vBox);

            _channelColourLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                MarginTop = 15
            };

            _propertyDisposables.Add(_channelColourLabel);

            vBox.PackStart(_channelColourLabel, false, false, 0);

            // The colour picker takes the view model together with a selector for its Colour
            // property, so colour changes are wired inside the control rather than in
            // SetUpBindings.
            _channelColourSelect = new ColorSelectControl<MathsChannelDetailsViewModel>(_viewModel,
                vm => vm.Colour)
            {
                WidthRequest = 92,
                HeightRequest = 22,
                MarginTop = 5,
                MarginBottom = 0,
                MarginLeft = 0
            };

            _propertyDisposables.Add(_channelColourSelect);

            vBox.PackStart(_channelColourSelect, false, false, 0);

            return vBox;
        }

        private Widget UnitRow()
        {
            var vBox = new VBox(false, 0);
            _propertyDisposables.Add(vBox);

            _unitsLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                MarginTop = 15
            };

            _propertyDisposables.Add(_unitsLabel);

            vBox.PackStart(_unitsLabel, false, false, 0);

            // MaxLength caps typed units at six characters. The buffer starts empty so the first
            // Units value from the view model is seen as a change and written in.
            _unitsEntry = new NoClickThroughEntry
            {
                Halign = Align.Start,
                WidthChars = 6,
                MaxLength = 6,
                WidthRequest = 92,
                HeightRequest = 22,
                MarginTop = 5,
                Text = string.Empty
            };

            _propertyDisposables.Add(_unitsEntry);

            vBox.PackStart(_unitsEntry, false, false, 0);

            return vBox;
        }

        /// <summary>
        /// A two-button No/Yes panel. The No button is tied to SetNoCommand and the IsNotSIUnit
        /// state, the Yes button to SetYesCommand and IsSIUnit.
        /// </summary>
        private Widget UseSIPrefix()
        {
            var vBox = new VBox(false, 0);
            _propertyDisposables.Add(vBox);

            _useSIPrefixLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                MarginTop = 15
            };
            _propertyDisposables.Add(_useSIPrefixLabel);

            vBox.PackStart(_useSIPrefixLabel, false, false, 0);

            _useSIPrefixStateButton =
                new ButtonPanel<MathsChannelDetailsViewModel>(_viewModel)
                {
                    MarginTop = 5,
                    WidthRequest = 92,
                    Halign = Align.Fill,
                    Hexpand = true,
                    Valign = Align.Start,
                    HeightRequest = 22,
                    ColumnHomogeneous = true
                };

            // CreateButton returns the new button, so its height is set inline to match the
            // 22-pixel rows.
            _useSIPrefixStateButton.CreateButton(_viewModel.SetNoCommand, vm => vm.IsNotSIUnit, "CommonTerms.No",
                -1, true, false, -1, -1, false, true).HeightRequest = 22;
            _useSIPrefixStateButton.CreateButton(_viewModel.SetYesCommand, vm => vm.IsSIUnit, "CommonTerms.Yes",
                -1, false, true, -1, -1, false, true).HeightRequest = 22;

            _propertyDisposables.Add(_useSIPrefixStateButton);

            vBox.PackStart(_useSIPrefixStateButton, false, false, 0);
            return vBox;
        }

        private Widget ResetButtonCell()
        {
            var vBox = new VBox(false, 0);
            _propertyDisposables.Add(vBox);

            // An empty label with the same 15-pixel height and 15-pixel top margin as the other
            // column labels. It pushes the reset button down to line up with the entries beside
            // it.
            Label resetButtonSpacingLabel = new Gtk.Label();

            resetButtonSpacingLabel.HeightRequest = 15;
            resetButtonSpacingLabel.Halign = Align.Start;
            resetButtonSpacingLabel.MarginTop = 15;

            _propertyDisposables.Add(resetButtonSpacingLabel);

            vBox.PackStart(resetButtonSpacingLabel, false, false, 0);

            // Holds the reset button's caption. Text wider than 92 pixels is cropped with an
            // ellipsis in the middle. The caption is filled later through Localize in
            // SetUpBindings.
            _resetButtonLabel = new FixedSizedTextBox
            {
                Halign = Align.Center,
                Hexpand = false,
                Valign = Align.Fill,
                Vexpand = false,
                MaxWidth = 92,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true
            };

            _propertyDisposables.Add(_resetButtonLabel);

            _resetButton = new FixedButton(_resetButtonLabel, true, true)
            {
                HeightRequest = 22,
                WidthRequest = 92,
                MarginTop = 5,
                Halign = Align.Fill,
            };

            _propertyDisposables.Add(_resetButton);

            vBox.PackStart(_resetButton, false, false, 0);
            return vBox;
        }
        /// <summary>
        /// Second row: the units column, the SI prefix column and the reset button column, spaced
        /// the same way as TopRow.
        /// </summary>
        private Widget FullRow()
        {
            var hBox = new HBox(false, 0)
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Spacing = 6
            };

            _propertyDisposables.Add(hBox);

            hBox.Add(UnitRow());
            hBox.Add(UseSIPrefix());
            hBox.Add(ResetButtonCell());
            return hBox;
        }
        /// <summary>
        /// Applies the CSS to the labels and entries. It then sets the name entry's initial border
        /// from the current validity, because the IsChannelNameValid binding is only attached
        /// afterwards in SetUpBindings.
        /// </summary>
        private void InitialiseTheme()
        {
            _theme = new ThemeCssProvider(
                EntryVelbebexButtonCss,
                null
            );

            _propertyDisposables.Add(_theme);

            _theme.ThemeWidget(_channelNameLabel, "velbebex_medium_font_size", false);
            _theme.ThemeWidget(_channelNameEntry,
                new string[] { "velbebex_medium_font_size", "name_entry" },
                false);
            _theme.ThemeWidget(_channelColourLabel, "velbebex_medium_font_size", false);

            _theme.ThemeWidget(_unitsLabel, "velbebex_medium_font_size", false);
            _theme.ThemeWidget(_unitsEntry,
                new string[] { "velbebex_medium_font_size", "valid" }, false);
            _theme.ThemeWidget(_useSIPrefixLabel, "velbebex_medium_font_size", false);

            SetValidationEntryStyle(_viewModel.IsChannelNameValid);
        }

        private void SetUpBindings()
        {
            _propertyDisposables.Add(_channelNameLabel.Localize("CommonTerms.Name"));
            _propertyDisposables.Add(_channelColourLabel.Localize("CommonTerms.Colour"));
            _propertyDisposables.Add(_resetButtonLabel.Localize(() => _resetButtonLabel.ContentText, "MathsChannels.UnitReset"));

            // Wraps the button's Clicked event as an observable and hands it, with
            // ResetToBestGuessUnitCommand and a getter for the button's Sensitive state, to
            // AttachObserver.
            var resetClick = Observable.FromEventPattern(
                                h => _resetButton.Clicked += h,
                                h => _resetButton.Clicked -= h
                                );

            _propertyDisposables.Add(_resetButton.AttachObserver(_viewModel.ResetToBestGuessUnitCommand, resetClick, () => _resetButton.Sensitive));

            // Any insertion or deletion in the name buffer calls ChannelNameChanged. Typing "ab"
            // therefore produces two inserts and two writes to the view model, "a" and then "ab".
            var channelNameEntryDeletedTextObservable = Observable.FromEventPattern<DeletedTextHandler, DeletedTextArgs>(
                                                                    h => _channelNameEntry.Buffer.DeletedText += h,
                                                                    h => _channelNameEntry.Buffer.DeletedText -= h
                                                                    );
            var channelNameEntryInsertedTextObservable = Observable.FromEventPattern<InsertedTextHandler, InsertedTextArgs>(
                                                                    h => _channelNameEntry.Buffer.InsertedText += h,
                                                                    h => _channelNameEntry.Buffer.InsertedText -= h
                                                                    );

            _disposables.Add(channelNameEntryDeletedTextObservable.Subscribe(_ => ChannelNameChanged()));
            _disposables.Add(channelNameEntryInsertedTextObservable.Subscribe(_ => ChannelNameChanged()));

            // View model to entry direction. A changed ChannelName goes to SetEntryText, and a
            // changed IsChannelNameValid restyles the entry's border.
            _propertyDisposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ChannelName, SetEntryText));
            _propertyDisposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsChannelNameValid, SetValidationEntryStyle));

            _propertyDisposables.Add(_unitsLabel.Localize("CommonTerms.Units"));

            // Same event wiring for the units buffer, but routed through UnitChanged, which
            // respects the internalUnitSetChange guard.
            var unitsEntryDeletedTextObservable = Observable.FromEventPattern<DeletedTextHandler, DeletedTextArgs>(
                                                                    h => _unitsEntry.Buffer.DeletedText += h,
                                                                    h => _unitsEntry.Buffer.DeletedText -= h
                                                                    );
            var unitsEntryInsertedTextObservable = Observable.FromEventPattern<InsertedTextHandler, InsertedTextArgs>(
                                                                    h => _unitsEntry.Buffer.InsertedText += h,
                                                                    h => _unitsEntry.Buffer.InsertedText -= h
                                                                    );

            _disposables.Add(unitsEntryDeletedTextObservable.Subscribe(_ => UnitChanged()));
            _disposables.Add(unitsEntryInsertedTextObservable.Subscribe(_ => UnitChanged()));

            // Units changes from the view model go to UnitsChanged, which rewrites the units
            // buffer under the guard flag.
            _propertyDisposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Units, UnitsChanged));

            _propertyDisposables.Add(_useSIPrefixLabel.Localize("SIUnits.UseSIPrefix"));
        }

        /// <summary>
        /// Entry to view model for the name. When the view model echoes the new name back through
        /// SetEntryText, the texts already match and that method does nothing, so the round trip
        /// ends there.
        /// </summary>
        private void ChannelNameChanged()
        {
            if (this._viewModel.ChannelName != _channelNameEntry.Buffer.Text)
            {
                this._viewModel.ChannelName = _channelNameEntry.Buffer.Text;
            }
        }

        /// <summary>
        /// Writes only when the text differs. Setting Buffer.Text raises the buffer's delete and
        /// insert events, which would call ChannelNameChanged again.
        /// </summary>
        private void SetEntryText(string s)
        {
            if (_channelNameEntry.Buffer.Text != s)
            {
                _channelNameEntry.Buffer.Text = s;
            }
        }

        /// <summary>
        /// True only while UnitsChanged is replacing the units buffer. During that time UnitChanged
        /// ignores buffer events.
        /// </summary>
        bool internalUnitSetChange;
        /// <summary>
        /// Entry to view model for units. Skipped while internalUnitSetChange is set, and also when
        /// the texts already match.
        /// </summary>
        private void UnitChanged()
        {
            if (_viewModel.Units != _unitsEntry.Buffer.Text && !internalUnitSetChange)
            {
                _viewModel.Units = _unitsEntry.Buffer.Text;
            }
        }

        /// <summary>
        /// Replacing the buffer text raises DeletedText and then InsertedText. The flag stops
        /// UnitChanged from writing those intermediate buffer states back into Units. For example,
        /// when Units changes from "mV" to "V", the flag keeps the empty buffer seen after the
        /// delete from being pushed as the new value.
        /// </summary>
        private void UnitsChanged(string s)
        {
            if (_unitsEntry.Buffer.Text != s)
            {
                internalUnitSetChange = true;
                _unitsEntry.Buffer.Text = s;
                internalUnitSetChange = false;
            }
        }

        /// <summary>
        /// Keeps the name entry carrying exactly one of "valid" or "invalid". Whichever class is
        /// present is removed before the other is added, so the CSS border colour follows
        /// IsChannelNameValid.
        /// </summary>
        private void SetValidationEntryStyle(bool valid)
        {
            if (valid)
            {
                if (_channelNameEntry.StyleContext.HasClass("invalid"))
                {
                    _channelNameEntry.StyleContext.RemoveClass("invalid");
                }
                _channelNameEntry.StyleContext.AddClass("valid");
            }
            else
            {
                if (_channelNameEntry.StyleContext.HasClass("valid"))
                {
                    _channelNameEntry.StyleContext.RemoveClass("valid");
                }
                _channelNameEntry.StyleContext.AddClass("invalid");
            }
        }

        /// <summary>
        /// Subscriptions are disposed before the widgets they listen to. The base GTK disposal runs
        /// last, whether or not disposing is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
                _propertyDisposables.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
