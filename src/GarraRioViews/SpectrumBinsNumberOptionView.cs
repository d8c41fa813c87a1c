/*
 * Shows the number of Spectrum bins as a titled value label inside a plus/minus group, with a
 * context help button next to the title. The group's buttons use DecreaseCommand and
 * IncreaseCommand. The label shows BinsNumber as text, set once in InitialiseBindings and
 * afterwards by OnBinsNumberChanged through a view model subscription. The constructor calls
 * Invalidate only after the widgets and bindings are in place.
 */
using Gtk;
using System.Linq.Expressions;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    /// <summary>
    /// Container class to display Spectrum Bins Number setting.
    /// </summary>
    sealed class SpectrumBinsNumberOptionView : Grid
    {
         private readonly SpectrumBinsNumberOptionViewModel _spectrumBinsNumberOptionVm;
        private Gtk.Label _titleLabel;
        private Gtk.Label _valueLabel;
        private UpDownGroup _upDownButtons;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        public SpectrumBinsNumberOptionView(SpectrumBinsNumberOptionViewModel spectrumBinsNumberOption)
        {
            _spectrumBinsNumberOptionVm = spectrumBinsNumberOption;
            SetupChildViews();
            InitialiseBindings();
            _spectrumBinsNumberOptionVm.Invalidate();
        }

        private void SetupChildViews()
        {
            // This 128-pixel width is also copied to the button group below.
            WidthRequest = 128;

            Halign = Align.Start;

            // Title Label
            _titleLabel = new Label
            {
                Halign = Align.Start,
                Xalign = 0,
                HeightRequest = 15
            };
            _disposables.Add(_titleLabel.Localize("Spectrum.NumberOfBins"));

            var contextHelpButton = new ContextHelpButton("Spectrum.NumberOfBinsInfo", "IconsImages.General_InfoButton_alpha_40x40", "")
            {
                Halign = Align.Start
            };
            _disposables.Add(contextHelpButton);

            // A non-homogeneous box that puts 8 pixels between the title and the help button.
            HBox titleLabelAndHelp = new HBox(false, 8);

            titleLabelAndHelp.PackStart(_titleLabel, false, false, 0);
            titleLabelAndHelp.PackStart(contextHelpButton, false, false, 0);

            // Value Label
            _valueLabel = new Label
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Xalign = 0.5F,
                Yalign = 0.5F,
                Hexpand = false,
                Vexpand = false
            };
            var valueContainer = new EventBox
            {
                Child = _valueLabel,
                Margin = 0,
                Hexpand = false,
                Halign = Align.Fill
            };

            // On the right-hand side of this initializer, WidthRequest resolves to the grid's own
            // property. The group therefore gets the grid's 128 pixels.
            _upDownButtons = new PlusMinusGroup(valueContainer, _spectrumBinsNumberOptionVm.DecreaseCommand, _spectrumBinsNumberOptionVm.IncreaseCommand, 20, 11, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Start,
                Vexpand = false,
                MarginTop = 5,
                WidthRequest = WidthRequest
            };
            _disposables.Add(_upDownButtons);

            // Row 0 holds the title and help button, and row 1 holds the button group.
            Attach(titleLabelAndHelp, 0, 0, 1, 1);
            Attach(_upDownButtons, 0, 1, 1, 1);

            using (var themeProvider2 = new ThemedCssProvider())
            {
                themeProvider2.ThemeWidget(_titleLabel);
                themeProvider2.ThemeWidget(_valueLabel);
            }
        }

        private void InitialiseBindings()
        {
            // OnBinsNumberChanged receives the new uint value from this subscription.
            _disposables.Add(_spectrumBinsNumberOptionVm.AttachMethodUp(() => _spectrumBinsNumberOptionVm.BinsNumber, OnBinsNumberChanged));

            // The current count is also written once here. uint.ToString gives plain decimal
            // digits, so a BinsNumber of 512 shows as 512.
            _valueLabel.Text = _spectrumBinsNumberOptionVm.BinsNumber.ToString();            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        void OnBinsNumberChanged(uint binsNumber)
        {
            // Uses the same plain decimal formatting as the initial text.
            _valueLabel.Text = binsNumber.ToString();
        }
    }
}
