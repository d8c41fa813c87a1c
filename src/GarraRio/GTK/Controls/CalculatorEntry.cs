/*
 * Shows an EngineeringNumber view-model property as label text and opens a popover calculator to
 * edit it. The constructor takes the PropertyInfo from the value expression and places a
 * CalculatorBody inside a ThemedPopover anchored to the label. It then subscribes to property and
 * culture changes so the text is redrawn on the main scheduler. While the popover is visible the
 * text uses the decimal-places calculator format, otherwise the significant-figures label format.
 * Closing, by the Closed event, Return, Escape or disposal, hides the popover, can round the
 * value, writes it back through reflection and redraws the label.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Interfaces;
using GarraRio.GTK.Controls.Themed;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Gtk;
using Velbebex.Common.Types.Ranges;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Generic over the view-model type so the value and range expressions are typed against the
    /// same view model the label reads from.
    /// </summary>
    public class CalculatorEntry<TViewModel> : Label where TViewModel: ViewModelBase
    {
        private readonly ThemedPopover _calculatorBack;
        private readonly CalculatorBody<TViewModel> _calculator;
        /// <summary>
        /// Label format used while the popover is hidden, and for rounding on close unless the
        /// calculator is integer-only.
        /// </summary>
        private readonly INumberFormatSignificantFigures _significantFiguresLabelFormat;
        /// <summary>
        /// Calculator format used while the popover is visible, and for rounding on close when
        /// IntOnly is set.
        /// </summary>
        private readonly INumberFormatSiDecimalPlaces _decimalPlacesPlacesCalculatorFormat;
        private readonly TViewModel _vm;
        private readonly ISynchronizer _sync;
        private readonly CompositeDisposable _compositeDisposable = new ();
        /// <summary>
        /// Static because the convenience constructor reads it in its ": this(...)" arguments,
        /// before any instance field exists; as a static field of a generic class it is resolved
        /// once per constructed type.
        /// </summary>
        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly System.Reflection.PropertyInfo? _propExpr;
        /// <summary>
        /// Defaults to true, so closing the calculator rounds the stored value unless a caller
        /// turns it off.
        /// </summary>
        private bool _roundOnClose = true;
        private string _prefix;

        public bool RoundOnClose { get => _roundOnClose; set => _roundOnClose = value; }
        /// <summary>
        /// Builds both formats for the main constructor: the calculator format uses decimalPlaces
        /// (3 by default), the label format uses a fixed four significant figures, and forcePosNeg
        /// is false.
        /// </summary>
        public CalculatorEntry(
            TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
            Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression,
            PositionType position = PositionType.Bottom,
            int decimalPlaces = 3,
            bool hideSlider = false,
            ViewModelBase[]? presetOptions = null
            , CalculatorCommitModel commitModel = CalculatorCommitModel.OnClose)
            : this(vm, valueExpression, rangeExpression,
                NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(decimalPlaces, Localizer.GetString("CommonTerms.--.--")),
                NumberFormatSignificantFigures.CreateSignificantFigures(() => 4, Localizer.GetString("CommonTerms.--.--")),
                position,
                hideSlider,
                presetOptions,
                false,
                commitModel)
        {

        }

        public CalculatorEntry(
            TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
            Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression,
            INumberFormatSiDecimalPlaces decimalPlacesPlacesCalculatorFormat,
            INumberFormatSignificantFigures significantFiguresLabelFormat,
            PositionType position = PositionType.Bottom,
            bool hideSlider = false,
            ViewModelBase[]? presetOptions = null,
            bool forcePosNeg = false
            , CalculatorCommitModel commitModel = CalculatorCommitModel.OnClose
            ) 
        {
            _vm = vm;
            // Accepts x => x.Prop and a conversion wrapping a member access, where the lambda
            // converts the property's type to EngineeringNumber.
            switch (valueExpression.Body)
            {
                case MemberExpression me:
                    _propExpr = me.Member as System.Reflection.PropertyInfo;
                    break;
                case UnaryExpression ue when ue.Operand is MemberExpression me:
                    _propExpr = me.Member as System.Reflection.PropertyInfo;
                    break;
            }

            _sync = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
            _decimalPlacesPlacesCalculatorFormat = decimalPlacesPlacesCalculatorFormat;
            _significantFiguresLabelFormat = significantFiguresLabelFormat;
            // The body gets the same expressions and the calculator format; it is disposed through
            // _compositeDisposable.
            _calculator = new CalculatorBody<TViewModel>(vm, valueExpression, rangeExpression, decimalPlacesPlacesCalculatorFormat, presetOptions, forcePosNeg, commitModel);
            _compositeDisposable.Add(_calculator);

            _propExpr = valueExpression.Body switch
            {
                MemberExpression me => me.Member as System.Reflection.PropertyInfo,
                UnaryExpression ue when ue.Operand is MemberExpression me => me.Member as System.Reflection.PropertyInfo,
                _ => null
            };

            // Throws when the body is not a member access, or when the member is a field rather
            // than a property, e.g. x => Compute(x).
            if (_propExpr == null)
            {
                throw new ArgumentException(nameof(valueExpression));
            }

            _calculatorBack = new (this) {
                Position = position,
                Child = _calculator
            };
            // Popover dismissal goes through the same close path as Return and Escape.
            _calculatorBack.Closed += OnClosed;
            _compositeDisposable.Add(_calculatorBack);
     
            //set starting value
            _sync.InvokeOnMainThread(() => SetTextValue(_propExpr, _vm));

            // Only changes to the bound property's name pass the filter. Merged culture changes
            // also redraw the text, and the emitted value itself is ignored.
            _compositeDisposable.Add(
                vm.WhenPropertyChanged
                    .Where(a => a.Equals((_propExpr as System.Reflection.PropertyInfo)?.Name))
                    .Merge(Localizer.CultureChanged.Select(x => x.Name))
                    .ObserveOn(_sync.MainScheduler)
                    .Subscribe(a => SetTextValue(_propExpr as System.Reflection.PropertyInfo, vm))
                );

            _calculatorBack.KeyPressEvent += OnClavierKeyPressed;

            // Leaves the calculator without its slider grid when the caller asks for it.
            if (hideSlider)
                _calculator.ShowWithoutSliderGrid();
        }

        public void OnClosed(object? sender, EventArgs e)
        {
            CloseCalculator();
        }

        /// <summary>
        /// Clears the text when the property does not hold an EngineeringNumber. With a null Prefix
        /// the concatenation adds nothing.
        /// </summary>
        private void SetTextValue(System.Reflection.PropertyInfo? propertyInfo, TViewModel viewModel)
        {
            if (propertyInfo?.GetValue(viewModel) is not EngineeringNumber oldValue)
            {
                Text = "";
                return;
            }

            var valueText = _calculatorBack.Visible
                ? _decimalPlacesPlacesCalculatorFormat.GetFormattedCalculatorValueAndUnit(oldValue)
                : _significantFiguresLabelFormat.GetFormattedTextBoxString(oldValue);

            Text = Prefix + valueText;
        }

        public string Prefix { get => _prefix; set => _prefix = value; }

        /// <summary>
        /// Configure runs before the popover opens, and Reset runs after ShowAll has made the
        /// calculator's children visible.
        /// </summary>
        public void ShowPopup()
        {
            _calculator.Configure();
            _calculatorBack.Popup();
            _calculatorBack.ShowAll();
            _calculator.Reset();
        }

        /// <summary>
        /// ConnectBefore runs this handler ahead of GTK's default handlers, so setting RetVal can
        /// stop Return and Escape from going further.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnClavierKeyPressed(object sender, KeyPressEventArgs args)
        {
            switch (args.Event.Key)
            {
                // Space is neither forwarded to the calculator nor marked handled.
                case Gdk.Key.space:
                    break;
                case Gdk.Key.Return:
                case Gdk.Key.Escape:
                    CloseCalculator();
                    // Handled here, so the dialog's default button does not fire too.
                    args.RetVal = true;
                    break;
                // All other keys go to the calculator body with the original event args.
                default:
                    _calculator.OnKeyPressedEvent(sender, args);
                    break;
            }
        }

        private void CloseCalculator()
        {
            // Returns when already hidden, so a second close from Closed, a key or Dispose does
            // nothing.
            if (!_calculatorBack.Visible)
                return;

            // Hiding comes before the final SetTextValue so Visible is false and the label format
            // is chosen.
            _calculatorBack.Hide();
            _calculator.Hide();

            if (_propExpr?.GetValue(_vm) is not EngineeringNumber oldValue)
                return;

            var val = oldValue;

            // IntOnly picks the decimal-places format for rounding, otherwise significant figures.
            // The result is narrowed to float and the original unit is kept.
            if (RoundOnClose)
            {
                var newValue = _calculator.IntOnly
                    ? _decimalPlacesPlacesCalculatorFormat.GetFormattedValue(oldValue)
                    : _significantFiguresLabelFormat.GetFormattedValue(oldValue);

                val = new((float)newValue, oldValue.Unit);
            }

            // The value is written back even when rounding left it unchanged.
            _propExpr?.SetValue(_vm, val);
            // An unchanged value raises no change, so the label leaves the calculator format here.
            SetTextValue(_propExpr, _vm);
        }

        public void DontCropLeft()
        {
            // Text is left-aligned inside the label while the widget itself is centred.
            Xalign = 0.0f;
            Halign = Align.Center;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closes first so the pending write-back runs while the popover, calculator and
                // subscriptions still exist. The handlers are detached and the owned objects
                // disposed only after that.
                CloseCalculator();
                _calculatorBack.KeyPressEvent -= OnClavierKeyPressed;
                _calculatorBack.Closed -= OnClosed;
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
