/*
 * Shows one ruler measurement as a single grid row: a colour swatch, editable first and second
 * values, their difference and a lock button. The view model drives it. Property-change handlers
 * attached in AttachEvents switch the widgets on or off, swap the lock icon, rebuild the colour
 * CSS and hide or show the placeholder labels. Every widget, CSS provider and subscription is
 * collected in one CompositeDisposable, which Dispose releases together.
 */
namespace GarraRioViews
{
    using Gtk;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.GTK;
    using Velbebex.Services.Engineering;
    using Velbebex.Services.Engineering.NumberFormat;
    using Velbebex.ViewModels.Graph;
    using GarraRio.GTK.Controls;
    using GarraRio.GTK.Controls.Themed;
    using GarraRio.GTK.Helpers.Theme;
    using System.Reactive.Disposables;
    using System.Text;
    using System;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    internal sealed class SingleRulerMeasurementView : Grid
    {
        private readonly SingleRulerMeasurementViewModel viewModel;

        private readonly Localizer localizer;

        private INumberFormatSignificantFigures significantFigures;

        private INumberFormatSiDecimalPlaces decimalPlaces;

        /// <summary>
        /// Owns every entry, box, CSS provider, the lock button and each property subscription
        /// created below, so that Dispose(bool) can release them in one call.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private Frame colorFrame;

        private CalculatorEntry<SingleRulerMeasurementViewModel> firstEntry;

        private CalculatorEntry<SingleRulerMeasurementViewModel> secondEntry;

        private EventBox firstEventBox;

        private EventBox secondEventBox;

        private Label firstPlaceholderLabel;

        private Label secondPlaceholderLabel;

        private EngineeringText<SingleRulerMeasurementViewModel> differenceText;

        private ThemedImageButton lockButton;

        private ThemeCssProvider rulerCssProvider;

        public int ChannelIndex
        {
            get
            {
                return this.viewModel.ChannelIndex;
            }
        }

        public SingleRulerMeasurementViewModel ViewModel => this.viewModel;

        /// <summary>
        /// The order matters. SetupControls creates the labels and the lock button that
        /// AttachEvents subscribes to. Invalidate is called only after all handlers are attached.
        /// </summary>
        public SingleRulerMeasurementView(SingleRulerMeasurementViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.localizer = VelbebexIoC.Default.Resolve<Localizer>();
            this.SetupControls();
            this.AttachEvents();
            this.viewModel.Invalidate();
        }

        private void SetupControls()
        {
            // Significant figures come from a delegate, so the formatter reads the view model's
            // current SignificantFigures each time instead of a copied value. Decimal places are
            // fixed at 3.
            this.significantFigures = NumberFormatSignificantFigures.CreateSignificantFigures(this.GetSignificantFigures, this.localizer.GetString("CommonTerms.--.--"));
            this.decimalPlaces = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 3, this.localizer.GetString("CommonTerms.--.--"));
            // The grid has 11 equal-width columns: 0 holds the swatch, 1–3 the first value, 4–6
            // the second, 7–9 the difference and 10 the lock button.
            this.ColumnHomogeneous = true;
            VBox modifierVBox = new VBox() { WidthRequest = 20, HeightRequest = 20, Halign = Align.Center, Valign = Align.Center};
            this.colorFrame = new Frame() { WidthRequest = 10, HeightRequest = 10, Halign = Align.Center, Valign = Align.Center};
            modifierVBox.Add(this.colorFrame);
            this.Attach(modifierVBox, 0, 0, 1, 1);
            var firstHBox = new Box(Orientation.Vertical, 0) { Halign = Align.Fill, Hexpand = true, Valign = Align.Fill, Orientation = Orientation.Vertical };
            this.firstEntry = new CalculatorEntry<SingleRulerMeasurementViewModel>(this.viewModel, vm => vm.First, vm => vm.Range, this.decimalPlaces, this.significantFigures, PositionType.Bottom, false, null, true, default(CalculatorCommitModel));
            this.disposables.Add(this.firstEntry);
            firstHBox.PackStart(this.firstEntry, true, true, 0);
            this.disposables.Add(firstHBox);
            this.firstEventBox = new EventBox();
            this.firstEventBox.Add(firstHBox);
            // The event box starts insensitive and becomes sensitive in OnFirstChanged only once
            // First is non-null.
            this.firstEventBox.Sensitive = false;
            this.firstEventBox.Halign = Align.Fill;
            this.Attach(this.firstEventBox, 1, 0, 3, 1);
            this.firstEventBox.ButtonReleaseEvent += this.OnFirstButtonReleased;
            // The placeholder label shares columns 1–3 with the first entry. NoShowAll keeps
            // ShowAll from revealing it until UpdatePlaceholderVisibility decides.
            this.firstPlaceholderLabel = new Label() { NoShowAll = true };
            this.Attach(this.firstPlaceholderLabel, 1, 0, 3, 1);
            var secondHBox = new Box(Orientation.Vertical, 0) { Halign = Align.Fill, Hexpand = true, Valign = Align.Fill, Orientation = Orientation.Vertical };
            this.secondEntry = new CalculatorEntry<SingleRulerMeasurementViewModel>(this.viewModel, vm => vm.Second, vm => vm.Range, this.decimalPlaces, this.significantFigures, PositionType.Bottom, false, null, true, default(CalculatorCommitModel));
            this.disposables.Add(this.secondEntry);
            secondHBox.PackStart(this.secondEntry, true, true, 0);
            this.disposables.Add(secondHBox);
            // Same arrangement as the first value, placed in columns 4–6. The second event box
            // stays insensitive until Second is non-null.
            this.secondEventBox = new EventBox();
            this.secondEventBox.Add(secondHBox);
            this.secondEventBox.Sensitive = false;
            this.secondEventBox.Halign = Align.Fill;
            this.Attach(this.secondEventBox, 4, 0, 3, 1);
            this.secondEventBox.ButtonReleaseEvent += this.OnSecondButtonReleased;
            this.secondPlaceholderLabel = new Label() { NoShowAll = true };
            this.Attach(this.secondPlaceholderLabel, 4, 0, 3, 1);
            // FormatDifference post-processes every difference string. The view model's
            // SignificantFigures value later replaces NumDigits here, minus one.
            this.differenceText = new EngineeringText<SingleRulerMeasurementViewModel>(this.viewModel, vm => vm.Diff, this.FormatDifference, 3) {MaxLength = 20, WidthChars = 10, Alignment = .5f, HasFrame = false};
            this.disposables.Add(this.differenceText);
            this.Attach(this.differenceText, 7, 0, 3, 1);
            var srmventryThemed = @"
.activatable {
  color: {{DialogForegroundColor}};
}

.activatable:{{$disabled}} {
  color: {{DialogForegroundColor}};
  background-color: {{DialogBackgroundColor}};
  background-image: none;
}
";
            var engine = new VariableSubstitutionEngine();
            // The "disabled" variable lets the stylesheet's {{$disabled}} placeholder resolve to
            // one of the two listed state names through the substitution engine.
            engine.Define("disabled", new()
            {
                new(new(3u, 18u, null), "insensitive"),
                new(null, "disabled"),
            });
            var srmvEntryProvider = new ThemeCssProvider(srmventryThemed, engine);
            string[] activatableClasses = new string[] { "activatable" };
            srmvEntryProvider.ThemeWidget(this.firstEntry, activatableClasses, false);
            srmvEntryProvider.ThemeWidget(this.secondEntry, activatableClasses, false);
            srmvEntryProvider.ThemeWidget(this.differenceText, activatableClasses, false);
            this.disposables.Add(srmvEntryProvider);
            var srmvTheme = new ThemedCssProvider();
            srmvTheme.ThemeWidget(this.firstPlaceholderLabel);
            srmvTheme.ThemeWidget(this.secondPlaceholderLabel);
            this.disposables.Add(srmvTheme);
            this.lockButton = new ThemedImageButton("IconsImages.General_Unlock_alpha_64x64", false, 16, 16, Align.Center, Align.Center);
            this.Attach(this.lockButton, 10, 0, 1, 1);
            this.disposables.Add(this.lockButton);
            // This call must come before the ThemeWidget calls below, because rulerCssProvider is
            // still null until UpdateRulerCss creates it.
            this.UpdateRulerCss();
            this.rulerCssProvider.ThemeWidget(this.colorFrame, "srmv_color_box", false);
            this.rulerCssProvider.ThemeWidget(this.firstEntry, "srmv_text", false);
            this.rulerCssProvider.ThemeWidget(this.secondEntry, "srmv_text", false);
            this.disposables.Add(this.rulerCssProvider);
        }

        /// <summary>
        /// The ruler colour is written into the CSS text itself. The stylesheet is therefore
        /// rebuilt on every colour change rather than themed by a variable.
        /// </summary>
        private void UpdateRulerCss()
        {
            string rulerModifierThemed = @"
.srmv_color_box,
.srmv_color_box:{{$disabled}} {
  background-color: " + ColorExtensions.ToCssString(this.viewModel.Color) + @";
  border: none;
}

.srmv_grid_line {
  background-color: {{RulersGridColor}};
}

.srmv_text {
  color: {{ButtonNormalForegroundColor}};
  font-size: {{$mediumFont}};
}
";
            // On the first call a new provider is created. Later calls reload CSS into the same
            // provider, so the widgets themed in SetupControls keep that provider.
            if (this.rulerCssProvider == null)
            {
                var engine = new VariableSubstitutionEngine();
                engine.Define("disabled", new()
                {
                    new(new(3u, 18u, null), "insensitive"),
                    new(null, "disabled"),
                });

                this.rulerCssProvider = new ThemeCssProvider(rulerModifierThemed, engine);
            }
            else
            {
                this.rulerCssProvider.LoadCss(rulerModifierThemed);
            }
        }

        private void AttachEvents()
        {
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Color, this.OnColorChanged));
            this.disposables.Add(this.firstPlaceholderLabel.Localize(() => this.firstPlaceholderLabel.Text, "CommonTerms.--.--"));
            this.disposables.Add(this.secondPlaceholderLabel.Localize(() => this.secondPlaceholderLabel.Text, "CommonTerms.--.--"));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.First, this.OnFirstChanged));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Second, this.OnSecondChanged));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.SignificantFigures, this.OnSignificantFiguresChanged));
            // The lock button is wired to LockCommand. The icon only changes through
            // OnIsLockedChanged, which reacts to IsLocked.
            this.disposables.Add(this.lockButton.AttachObserver(this.viewModel.LockCommand));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsLocked, this.OnIsLockedChanged));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsActive, this.OnIsActiveChanged));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.AreBothActive, this.OnAreBothActiveChanged));
        }

        /// <summary>
        /// A null value means the ruler has no first position. The entry becomes inert and its
        /// placeholder label is shown instead.
        /// </summary>
        private void OnFirstChanged(EngineeringNumber newValue)
        {
            this.firstEventBox.Sensitive = newValue != null;
            this.UpdatePlaceholderVisibility(this.firstPlaceholderLabel, newValue);
        }

        private void OnSecondChanged(EngineeringNumber newValue)
        {
            this.secondEventBox.Sensitive = newValue != null;
            this.UpdatePlaceholderVisibility(this.secondPlaceholderLabel, newValue);
        }

        /// <summary>
        /// Setting NoShowAll together with Hide/Show keeps a later ShowAll on the grid consistent
        /// with this choice. For example, a null number clears NoShowAll, so ShowAll will also
        /// reveal the label.
        /// </summary>
        private void UpdatePlaceholderVisibility(Widget widget, EngineeringNumber number)
        {
            if (number != null)
            {
                widget.NoShowAll = true;
                widget.Hide();
            }
            else
            {
                widget.NoShowAll = false;
                widget.Show();
            }
        }

        /// <summary>
        /// The difference is replaced by the localized dash string unless both ends are active and
        /// the text exists. For example, with only First active, any completeText becomes the
        /// dashes.
        /// </summary>
        private string FormatDifference(string completeText)
        {
            var dashes = VelbebexIoC.Default.Resolve<Localizer>().GetString("CommonTerms.--.--");
            if (!this.viewModel.AreBothActive || completeText == null)
            {
                return dashes;
            }

            return completeText;
        }

        /// <summary>
        /// Button 1 is the primary mouse button. The popup opens only if the first end is also
        /// active, not merely sensitive.
        /// </summary>
        private void OnFirstButtonReleased(object obj, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button == 1 && this.viewModel.IsFirstActive)
            {
                this.firstEntry.ShowPopup();
            }
        }

        private void OnSecondButtonReleased(object obj, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button == 1 && this.viewModel.IsSecondActive)
            {
                this.secondEntry.ShowPopup();
            }
        }

        /// <summary>
        /// While the view model is inactive, base.OnShown is skipped, so a show request from
        /// outside does not run the default shown handling.
        /// </summary>
        protected override void OnShown()
        {
            if (!this.viewModel.IsActive)
            {
                return;
            }

            base.OnShown();
        }

        /// <summary>
        /// Releases the owned widgets and subscriptions only on explicit disposal, then lets Grid
        /// finish its own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private int GetSignificantFigures()
        {
            return this.viewModel.SignificantFigures;
        }

        /// <summary>
        /// The difference shows one digit fewer than the significant figures. For example, 4
        /// significant figures gives NumDigits = 3.
        /// </summary>
        private void OnSignificantFiguresChanged(int numOfDigits)
        {
            this.differenceText.NumDigits = numOfDigits - 1;
        }

        private void OnColorChanged(Velbebex.Common.Types.Drawing.Color value)
        {
            this.UpdateRulerCss();
        }

        /// <summary>
        /// The new value is not used; the icon is chosen by reading IsLocked again from the view
        /// model.
        /// </summary>
        private void OnIsLockedChanged(bool value)
        {
            this.lockButton.ReplaceImage(this.viewModel.IsLocked ? "IconsImages.General_Lock_alpha_64x64" : "IconsImages.General_Unlock_alpha_64x64");
        }

        /// <summary>
        /// ShowAll also reveals any placeholder whose NoShowAll was cleared. Afterwards both labels
        /// get NoShowAll again, and the lock button is shown only when both ends are active.
        /// </summary>
        private void OnIsActiveChanged(bool isActive)
        {
            if (isActive)
            {
                this.ShowAll();
            }
            else
            {
                this.Hide();
            }

            this.firstPlaceholderLabel.NoShowAll = true;
            this.secondPlaceholderLabel.NoShowAll = true;
            this.lockButton.Visible = this.viewModel.AreBothActive;
        }

        private void OnAreBothActiveChanged(bool isActive)
        {
            this.lockButton.Visible = isActive;
        }
    }
}
