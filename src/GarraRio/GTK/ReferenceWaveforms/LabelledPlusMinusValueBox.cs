/*
 * Builds a vertical box with a caption label above a calculator entry for an engineering number,
 * framed by plus and minus buttons that run the supplied decrement and increment commands. The
 * calculator entry is bound to a view-model value and range through the two expressions. A helper
 * wraps it, and the result goes into an event box that opens the calculator popup on a left-click
 * release. That event box is handed to the plus/minus group. Each time the group is allocated a
 * size, the wrapped widget's width request is recomputed to fill the space left beside the
 * buttons.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows.Input;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Rulers.Phase.Custom;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.ReferenceWaveforms;

public class LabelledPlusMinusValueBox<TValueSourceViewModel> : VBox where TValueSourceViewModel : ViewModelBase
{
    private readonly Widget _widget;
    private readonly Label _caption;
    private readonly CalculatorEntry<TValueSourceViewModel> _calculator;
    private readonly PlusMinusGroup _plusMinusGroup;

    /// <summary>
    /// Collects every widget, CSS provider and event unhooking made in the constructor, so one
    /// Dispose call releases all of them.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public Label CaptionLabel => _caption;
    public PlusMinusGroup PlusMinusGroup => _plusMinusGroup;

    public LabelledPlusMinusValueBox(
         bool homogeneous,
         int spacing,
         TValueSourceViewModel calculatorValueSourceViewModel,
         Expression<Func<TValueSourceViewModel, EngineeringNumber>> calculatorValueExpression,
         Expression<Func<TValueSourceViewModel, Range<EngineeringNumber>>> calculatorRangeExpression,
         ICommand valueDecrementCommand,
         ICommand valueIncrementCommand,
         int decimalPlaces = 3)
        : base(homogeneous, spacing)
    {
        _caption = new Label();
        _disposables.Add(CaptionLabel);

        _caption.Halign = Align.Start;
        PackStart(_caption, false, false, 0);

        _calculator = new CalculatorEntry<TValueSourceViewModel>(
            calculatorValueSourceViewModel,
            calculatorValueExpression,
            calculatorRangeExpression,
            decimalPlaces: decimalPlaces);
        
        _disposables.Add(_calculator);

        _widget = GtkHelpers.CreateClipRightLabel(_calculator);
        _disposables.Add(_widget);

        // An EventBox lets the value area receive ButtonReleaseEvent; the handler is removed again
        // through the disposable added just below.
        EventBox eventBoxValueLabel = new EventBox
        {
            Child = _widget
        };
        _disposables.Add(eventBoxValueLabel);

        eventBoxValueLabel.ButtonReleaseEvent += OnValueButtonRelease;

        _disposables.Add(Disposable.Create(() =>
        {
            eventBoxValueLabel.ButtonReleaseEvent -= OnValueButtonRelease;
        }));

        _plusMinusGroup = new PlusMinusGroup(eventBoxValueLabel, valueDecrementCommand, valueIncrementCommand);
        _plusMinusGroup.Halign = Align.Start;
        _disposables.Add(PlusMinusGroup);

        PackStart(_plusMinusGroup, false, false, 0);
        // Default size requests of 100 by 24 pixels; callers may set WidthRequest afterwards, as
        // PhaseRulersUpperOptionView does.
        _plusMinusGroup.WidthRequest = 100;
        _plusMinusGroup.HeightRequest = 24;

        // Connect to size-allocate on the group; adjust our value-label width
        // so the +/- buttons always sit flush on the right.
        _plusMinusGroup.SizeAllocated += OnPlusMinusGroupSizeAllocated;
        _disposables.Add(Disposable.Create(() =>
        {
            _plusMinusGroup.SizeAllocated -= OnPlusMinusGroupSizeAllocated;
        }));

        Visible = true;

        var css = new ThemedCssProvider();
        _disposables.Add(css);
        css.ThemeWidget(CaptionLabel, "velbebex_medium_font_size");
    }
    private void OnPlusMinusGroupSizeAllocated(
        object sender,
        SizeAllocatedArgs args)
    {
        // The value widget gets the group width minus both buttons and an 8-pixel gap, e.g. a
        // 190-pixel allocation with two 24-pixel buttons gives 190 - 24 - 24 - 8 = 134.
        int availableWidth =
            args.Allocation.Width
            - _plusMinusGroup.UpButton.AllocatedWidth
            - _plusMinusGroup.DownButton.AllocatedWidth
            - 8;

        // Returning when the width already matches stops the cycle where setting WidthRequest and
        // calling ResizeChildren cause another allocation and another call here.
        if (_widget.WidthRequest == availableWidth)
        {
            return;
        }
        _widget.WidthRequest = availableWidth;
        _plusMinusGroup.ResizeChildren();
    }

    private void OnValueButtonRelease(object o, ButtonReleaseEventArgs args)
    {
        // Only the primary button (1) opens the popup; releases of other buttons are ignored.
        if (args.Event.Button != 1)
        {
            return;
        }

        _calculator.ShowPopup();
    }
 
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
