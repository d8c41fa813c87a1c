/*
 * Builds a GTK grid for a spectrum logarithmic-unit option: a localized heading, a horizontal row
 * of scale units, and two plus/minus rows for the arbitrary dB and dBm values. Every control,
 * localization binding and event subscription created here goes into one CompositeDisposable,
 * which Dispose releases. After the widgets exist, three view-model properties are watched, and
 * each change reruns UpdateCaptureRow, which decides which value row shows in their shared grid
 * cell. The view model is invalidated only after those subscriptions are in place.
 */
namespace GarraRioViews;

using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;
using GarraRio.GTK.Controls;
using MultiState = GarraRio.GTK.Controls.MultiState;

/// <summary>
/// GTK based view for logarithmic unit options.
/// </summary>
internal sealed class SpectrumLogarithmicUnitOptionView : Grid
{
    private readonly SpectrumLogarithmicUnitOptionViewModel unitOption;
    /// <summary>
    /// Owns every subscription and child control registered below, and is released once in
    /// Dispose(true).
    /// </summary>
    private readonly CompositeDisposable disposables = new();

    private MultiState.MultiStateListRow<SpectrumLogarithmicUnitOptionViewModel> units;
    private PlusMinusGroup arbitraryDbRow;
    private PlusMinusGroup dbmRow;
    private EventBox arbitraryDbCaptureArea;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumLogarithmicUnitOptionView"/> class.
    /// </summary>
    /// <param name="unitOption">The unit option.</param>
    public SpectrumLogarithmicUnitOptionView(SpectrumLogarithmicUnitOptionViewModel unitOption)
    {
        this.unitOption = unitOption;

        // Widgets must exist before AttachToViewModel, because its handlers write to the units row
        // and the two value rows.
        this.Initialize();

        this.AttachToViewModel();
        // Invalidate comes last, after the property handlers are subscribed.
        this.unitOption.Invalidate();
    }

    private void Initialize()
    {
        this.RowHomogeneous = false;
        // Columns share one width; the heading and unit row span three columns, and the value rows
        // span two.
        this.ColumnHomogeneous = true;

        this.Hexpand = false;
        this.Halign = Align.Fill;
        this.Valign = Align.Start;
        this.Vexpand = false;

        Label unitsLabel = new ()
        {
            Halign = Align.Fill,
            Hexpand = false,
            HeightRequest = 15,
            Xalign = 0.0f,
            MarginBottom = 5
        };

        // The localization binding is kept so that it is released with the view.
        this.disposables.Add(unitsLabel.Localize("Spectrum.LogarithmicUnit"));

        this.Attach(unitsLabel, 0, 0, 3, 1);

        this.units = this.CreateUnitsItem();
        this.units.MarginBottom = 5;
        this.Attach(this.units, 0, 1, 3, 1);

        this.arbitraryDbRow = this.CreateArbitraryDbItem();
        this.Attach(this.arbitraryDbRow, 0, 2, 2, 1);

        this.dbmRow = this.CreateDbmItem();
        // Both value rows occupy the same cell (column 0, row 2, width 2); UpdateCaptureRow sets
        // Visible so that normally only one of them shows.
        this.Attach(this.dbmRow, 0, 2, 2, 1);

        using ThemedCssProvider cssProvider = new();
        // The provider only has to live while the heading is themed; the using declaration
        // disposes it when Initialize returns.
        cssProvider.ThemeWidget(unitsLabel);
    }

    private PlusMinusGroup CreateArbitraryDbItem()
    {
        CalculatorEntry<SpectrumLogarithmicUnitOptionViewModel> calculator = new (
            this.unitOption,
            vm => vm.ArbitraryDbValue,
            vm => vm.ArbitraryDbRange
        );

        this.disposables.Add(calculator);
        // Kept in a field because UpdateCaptureRow hides this capture area separately from its
        // row.
        this.arbitraryDbCaptureArea = new () { calculator };

        // Disposing the subscription detaches the handler through the remove lambda.
        this.disposables.Add(Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
            handler => this.arbitraryDbCaptureArea.ButtonReleaseEvent += handler,
            handler => this.arbitraryDbCaptureArea.ButtonReleaseEvent -= handler).Subscribe(e =>
        {
            // Only a primary-button release while custom values are enabled opens the calculator
            // popup; other buttons, or a disabled custom value, are ignored.
            if (!this.unitOption.IsCustomValueEnabled || e.EventArgs.Event.Button != 1)
            {
                return;
            }
            
            calculator.ShowPopup();
        }));

        // The decrease and increase callbacks go straight to the view model, and the calculator
        // sits between the buttons inside the capture area.
        PlusMinusGroup group = new(this.arbitraryDbCaptureArea, this.unitOption.DecreaseArbitraryDb, this.unitOption.IncreaseArbitraryDb, 16, 11, false, true)
        {
            HeightRequest = 22,
            Halign = Align.Fill,
            Hexpand = false,
        };

        this.disposables.Add(group);

        return group;
    }

    private PlusMinusGroup CreateDbmItem()
    {
        CalculatorEntry<SpectrumLogarithmicUnitOptionViewModel> calculator = new (
            this.unitOption,
            vm => vm.DbmValue,
            vm => vm.DbmRange
        );

        this.disposables.Add(calculator);

        // Unlike the arbitrary dB area, this one stays local because UpdateCaptureRow never hides
        // it directly.
        EventBox dbmCaptureArea = new () { calculator };

        this.disposables.Add(Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
            handler => dbmCaptureArea.ButtonReleaseEvent += handler,
            handler => dbmCaptureArea.ButtonReleaseEvent -= handler).Subscribe(e =>
        {
            // Same gate as the arbitrary dB entry.
            if (!this.unitOption.IsCustomValueEnabled || e.EventArgs.Event.Button != 1)
            {
                return;
            }
                        
            calculator.ShowPopup();
        }));


        PlusMinusGroup group = new(dbmCaptureArea, this.unitOption.DecreaseDbm, this.unitOption.IncreaseDbm, 16, 11, false, true)
        {
            HeightRequest = 22,
            Halign = Align.Fill,
            Hexpand = false
        };

        this.disposables.Add(group);

        return group;
    }

    private MultiState.MultiStateListRow<SpectrumLogarithmicUnitOptionViewModel> CreateUnitsItem()
    {
        // Binds CurrentScaleUnit to the choices in ScaleUnitsCollection, passing null as the text
        // pattern where the axis rows pass "Spectrum.{0}".
        MultiState.MultiStateListRow<SpectrumLogarithmicUnitOptionViewModel> row = new (
            this.unitOption,
            vm => vm.CurrentScaleUnit,
            vm => vm.ScaleUnitsCollection,
            null,
            null,
            MultiState.MultiStateListOrientation.Horizontal,
            null,
            true,
            2,
            -1,
            20,
            true
            );

        this.disposables.Add(row);

        return row;
    }

    private void AttachToViewModel()
    {
        this.disposables.Add(this.unitOption.AttachMethodUp(() => this.unitOption.IsEnabled, this.OnIsEnabledChanged));
        this.disposables.Add(this.unitOption.AttachMethodUp(() => this.unitOption.IsArbitraryDbSelected, this.OnIsArbitraryDbSelectedChanged));
        this.disposables.Add(this.unitOption.AttachMethodUp(() => this.unitOption.IsDbmSelected, this.OnIsDbmSelectedChanged));

        // Applies the current enabled state once by hand, which also runs UpdateCaptureRow, so the
        // rows start out consistent.
        this.OnIsEnabledChanged(this.unitOption.IsEnabled);
    }

    private void UpdateCaptureRow()
    {
        // Worked cases: dBm selected and enabled shows only dbmRow; dBm selected but disabled
        // hides dbmRow and shows arbitraryDbRow instead, made insensitive by SetVisibility and
        // with its capture area hidden.
        this.dbmRow.Visible = this.unitOption is { IsDbmSelected: true, IsEnabled: true };
        this.arbitraryDbRow.Visible = this.unitOption.IsArbitraryDbSelected || !this.unitOption.IsDbmSelected || !this.unitOption.IsEnabled;
        SensitivityExtensions.SetVisibility(this.arbitraryDbRow, this.unitOption.IsArbitraryDbSelected && this.unitOption.IsEnabled);
        // Hides the calculator entry whenever arbitrary dB is not the selected, enabled choice,
        // even while its row stays visible.
        this.arbitraryDbCaptureArea.Visible = this.unitOption.IsArbitraryDbSelected && this.unitOption.IsEnabled;
    }

    private void OnIsEnabledChanged(bool isEnabled)
    {
        // Sensitivity of the unit row and the arbitrary dB row follows IsEnabled directly;
        // UpdateCaptureRow then overrides the arbitrary dB row with its own rule.
        SensitivityExtensions.SetVisibility(this.units, isEnabled);
        SensitivityExtensions.SetVisibility(this.arbitraryDbRow, isEnabled);
        this.UpdateCaptureRow();
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases subscriptions and child controls before the base widget; when disposing is
            // false they are left alone.
            this.disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Both selection handlers ignore their argument and recompute every row from the view model.
    /// </summary>
    private void OnIsArbitraryDbSelectedChanged(bool isArbitraryDbSelected) => this.UpdateCaptureRow();

    private void OnIsDbmSelectedChanged(bool isDbmSelected) => this.UpdateCaptureRow();
}
