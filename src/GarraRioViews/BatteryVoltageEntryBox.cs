/*
 * An event box that wraps a calculator entry bound to the view model's BatteryVoltage and limited
 * by BatteryVoltageRange, with its popup placed below. Releasing the primary mouse button anywhere
 * on the box opens that popup. The calculator gets the two CSS classes below through a
 * ThemeCssProvider. Everything created here, including the handler detach, goes into _toDispose
 * and is released together when the widget is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.GTK.Controls;

namespace GarraRioViews;

internal sealed class BatteryVoltageEntryBox : EventBox
{
    /// <summary>
    /// The double-brace tokens are passed as written to ThemeCssProvider in SetupStyling, which
    /// applies both classes to the calculator.
    /// </summary>
    private const string Css =
        "\r\n" +
        ".bordered_box {\r\n" +
        "  border: 1px solid {{TextBoxEnabledBorderColor}};\r\n" +
        "  border-radius: {{$normalCornerRadius}};\r\n" +
        "  background-color: {{DialogBackgroundColor}};\r\n" +
        "}\r\n" +
        "\r\n" +
        ".entry_normal_text {\r\n" +
        "  font-size: {{$mediumFont}};\r\n" +
        "  font-stretch: ultra-condensed;\r\n" +
        "  color: {{MainWindowForegroundColor}};\r\n" +
        "  padding: 1px;\r\n" +
        "}\r\n" +
        ".entry_normal_text:selected {\r\n" +
        "  background-color: {{TextBoxEnabledBorderColor}};\r\n" +
        "  color: {{CalculatorTextBoxFontColor}};\r\n" +
        "}\r\n";

    private readonly BatteryVoltageViewModel _vm;
    private readonly CompositeDisposable _toDispose;
    private CalculatorEntry<BatteryVoltageViewModel>? _calculator;

    public BatteryVoltageEntryBox(BatteryVoltageViewModel vm)
    {
        _vm = vm;
        _toDispose = [];

        // SetupView must run first, because SetupStyling dereferences _calculator with the
        // null-forgiving operator.
        SetupView();
        SetupStyling();
    }

    private void SetupView()
    {
        _calculator = new CalculatorEntry<BatteryVoltageViewModel>(_vm, vm => vm.BatteryVoltage,
            vm => vm.BatteryVoltageRange, PositionType.Bottom);
        _toDispose.Add(_calculator);
        Child = _calculator;
        
        ButtonReleaseEvent += OnButtonReleaseEvent;
        // Wrapping the unsubscribe as a disposable means that disposing _toDispose also detaches
        // OnButtonReleaseEvent.
        _toDispose.Add(System.Reactive.Disposables.Disposable.Create(Disposable));
    }

    private void OnButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
    {
        // Button 1 is the primary button; releases of any other button leave the popup closed.
        if (args.Event.Button is not 1)
            return;

        _calculator!.ShowPopup();
    }

    private void SetupStyling()
    {
        var css = new ThemeCssProvider(Css, null);
        css.ThemeWidget(_calculator!, ["bordered_box", "entry_normal_text"], false);
        _toDispose.Add(css);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the calculator, the CSS provider and the event handler registration in a
            // single call.
            _toDispose.Dispose();
        }
        
        base.Dispose(disposing);
    }

    private void Disposable()
    {
        ButtonReleaseEvent -= OnButtonReleaseEvent;
    }
}
