/*
 * Builds a light-box colour picker for a ColorViewModel in three stacked sections. The first is a
 * ten-column grid of general colours, the second a channel-colour section with an eight-column
 * grid and a larger custom-colour button, and the third a Cancel/OK row. InitializeComponent must
 * run before InitializeControls, because the latter wires up _customColorButton, _selectButton and
 * _closeButton, which exist only once the sections are built. Every grid button is bound both
 * ways: a click runs its SelectColor command, and its IsSelected property drives the button's
 * selected look. The custom button opens a further colour-picker dialog through the dialog
 * service, whose callback writes the picked colour back here.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq;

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

namespace GarraRioViews
{
    internal sealed class ColorPickerDialog : LightBoxView
    {
        private readonly ColorViewModel _viewModel;
        private readonly IDialogService _dialogService;
        private readonly CompositeDisposable _disposables;
        private FixedButton _selectButton;
        private FixedButton _closeButton;
        private SelectedColorButton _customColorButton;

        public ColorPickerDialog(ColorViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;

            _dialogService = VelbebexIoC.Default.Resolve<IDialogService>(VelbebexIoC.DefaultInstanceName);

            _disposables = new CompositeDisposable();

            InitializeComponent();
            InitializeControls();
        }

        /// <summary>
        /// Passed as the callback to ColorPickerViewModel. It updates the model and then the custom
        /// button. The next dialog reads its starting colour from that button, so it begins from
        /// the last colour chosen.
        /// </summary>
        private void SetChannelColour(Color color)
        {
            _viewModel.Color = color;
            _customColorButton.SetColor(color);
        }

        private void OnCustomColorButtonClicked(object sender, EventArgs e)
        {
            // The new dialog model gets the original colour, the colour currently shown on the
            // custom button, and SetChannelColour as its callback.
            var dialogViewModel = new ColorPickerViewModel(_viewModel.OriginalColor, _customColorButton.GetColor(), SetChannelColour);
            _dialogService.Show(dialogViewModel);
        }

        private void InitializeControls()
        {
            // observer dialog clicked event
            Observable
                .FromEventPattern<EventHandler, EventArgs>(
                    h => _customColorButton.Clicked += h,
                    h => _customColorButton.Clicked -= h)
                    .Subscribe(args => OnCustomColorButtonClicked(args.Sender, args.EventArgs));
            
            // attach viewModel property to UI
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.CustomIsSelected, s => _customColorButton.IsSelected = s));
            
            // bind dialog title to localized string
            _disposables.Add(Title.Localize(_viewModel.TitleResourceString));
            
            // The OK and Cancel buttons are bound to the select and close commands. AddButtons
            // must already have created these buttons.
            _disposables.Add(_selectButton.AttachObserver(_viewModel.SelectCommand));
            _disposables.Add(_closeButton.AttachObserver(_viewModel.CloseCommand));
        }

        private void AddColourGrid()
        {
            var grid = new Grid() { ColumnHomogeneous = false, ColumnSpacing = 1, RowHomogeneous = false, RowSpacing = 1, Margin = 4 };
            _disposables.Add(grid);

            var index = 0;
            // An empty ColorButtons sequence skips the loop, but the empty grid is still added to
            // Content.
            var count = _viewModel.ColorButtons.Count();
            var buttons = _viewModel.ColorButtons.ToList();
          
            while (index < count)
            {
                // Buttons fill rows of ten from left to right. For example, index 9 goes to column
                // 9 of row 0, index 10 to column 0 of row 1, and index 23 to column 3 of row 2.
                var x = index % 10;
                var y = index / 10;
                var viewModel = buttons[index];
           
                var colourButton = CreateGridButton(viewModel);
           
                grid.Attach(colourButton, x, y, 1, 1);
                
                index++;
            }

            // The order of the Content.Add calls sets the order of the sections, and this grid is
            // added first.
            Content.Add(grid);
        }

        /// <summary>
        /// Shared by both grids. It turns the model colour into a CSS string for the button and
        /// starts the button in the model's selection state. It also ties the button, its command
        /// binding and its selection updates to the dialog's disposables.
        /// </summary>
        private Button CreateGridButton(ColorButtonViewModel viewModel)
        {
            // The button is built from the CSS form of the colour rather than from the Color value
            // itself.
            var hex = ColorExtensions.ToCssString(viewModel.Color);
            var button = new SelectedColorButton(hex) { WidthRequest = 32, HeightRequest = 32, IsSelected = viewModel.IsSelected };
            
            _disposables.Add(button);
            _disposables.Add(button.AttachObserver(viewModel.SelectColor));
            _disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsSelected, s => button.IsSelected = s));
            
            return button;
        }

        private void AddButtons()
        {
            var okButtonLabel = new Label() { WidthRequest = 88, HeightRequest = 22 };
            _disposables.Add(okButtonLabel);
            _disposables.Add(okButtonLabel.Localize("CommonTerms.OK"));
            
            // The OK button wraps a localized label, so the text follows the language binding
            // instead of being fixed here.
            _selectButton = new FixedButton(okButtonLabel,true, true)
            {
                WidthRequest = 88,
                HeightRequest = 22,
                Margin = 4
            };

            // create cancel button and localize button text
            var cancelButtonLabel = new Label() { WidthRequest = 64, HeightRequest = 22 };
            _disposables.Add(cancelButtonLabel);
            _disposables.Add(cancelButtonLabel.Localize("CommonTerms.Cancel"));
            _closeButton = new FixedButton(cancelButtonLabel, true, true)
            {
                WidthRequest = 88,
                HeightRequest = 22,
                Margin = 4
            };

            var buttonsRow = new HBox();
            _disposables.Add(buttonsRow);
            buttonsRow.Halign = Align.End;
            // Both buttons are added to an end-aligned row with Cancel first, so OK sits
            // rightmost.
            buttonsRow.Add(_closeButton);
            buttonsRow.Add(_selectButton);
            Content.Add(buttonsRow);
        }

        // add outer channel color picker
        private void AddChannelsColourPicker()
        {
            // create themed css provider and add to disposables
            var cssProvider = new GarraRio.GTK.Helpers.Theme.ThemedCssProvider();
            Disposables.Add(cssProvider);

            // create outer channel color vbox container and add to disposables
            var outerBox = new VBox();
            _disposables.Add(outerBox);

            // create channels heading's hbox container and add to disposables
            var headingBox = new HBox();
            _disposables.Add(headingBox);

            // create channel options box and add to disposables
            var channelOptionBox = new VBox();
            _disposables.Add(channelOptionBox);

            // create unselectable channels box
            var unselectableGrid = new VBox();
            _disposables.Add(unselectableGrid);

            // create channel colors heading label and localize it
            var headingLabel = new Label {Halign = Align.Start, Margin = 4};
            _disposables.Add(headingLabel);
            _disposables.Add(headingLabel.Localize("CommonTerms.ChannelColors"));

            outerBox.Add(headingLabel);
            // This provider themes only the heading label.
            cssProvider.ThemeWidget(headingLabel);

            // add channel colours grid to heading container
            Widget grid = BuildChannelsColourGrid();
            // The channel grid goes into headingBox before the custom button, so the custom button
            // sits to its right.
            headingBox.Add(grid);
 
            // The custom button starts with the model's current Color and CustomIsSelected state.
            // InitializeControls keeps its selected state in step afterwards.
            _customColorButton = new SelectedColorButton(_viewModel.Color) { WidthRequest = 64, HeightRequest = 64, Margin = 4, IsSelected = _viewModel.CustomIsSelected };
            _disposables.Add(_customColorButton.Localize("CommonTerms.Custom"));
            headingBox.Add(_customColorButton);
            
            outerBox.Add(headingBox);
            
            Content.Add(outerBox);
        }

        private Widget BuildChannelsColourGrid()
        {// create grid box for channel colour's and add to disposables
            var grid = new Grid() { ColumnHomogeneous = false, ColumnSpacing = 1, RowHomogeneous = false, RowSpacing = 1, Margin = 4 };
            _disposables.Add(grid);

            var index = 0;
            var colorButtons = _viewModel.ChannelColorButtons;
            var count = colorButtons.Count();
            var buttons = colorButtons.ToList();

            // loop through color buttons adding them to grid
            while (index < count)
            {
                // Rows here hold eight buttons. For example, index 7 lands at column 7 of row 0,
                // index 8 at column 0 of row 1, and index 17 at column 1 of row 2.
                var x = index % 8;
                var y = index / 8;
                var viewModel = buttons[index];
                var colourButton = CreateGridButton(viewModel);

                grid.Attach(colourButton, x, y, 1, 1);

                index++;
            }

            // The grid is returned to the caller rather than added to Content, so the caller
            // decides where it goes.
            return grid;
        }

        /// <summary>
        /// This sets the top-to-bottom order: general colours, then channel colours with the custom
        /// button, then the button row.
        /// </summary>
        private void InitializeComponent()
        {
            AddColourGrid();
            AddChannelsColourPicker();
            AddButtons();
        }

        /// <summary>
        /// The composite is released only when disposing is true; the base class is called in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
