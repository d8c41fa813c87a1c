using System;
using System.Linq.Expressions;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// A calculator entry whose keypad opens as a popover at the given side, showing the value
    /// with a fixed number of decimal places.
    /// </summary>
    public class CalculatorEntryPopover<TViewModel> : CalculatorEntry<TViewModel> where TViewModel : ViewModelBase
    {
        public CalculatorEntryPopover(
            TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression,
            Expression<Func<TViewModel, Range<EngineeringNumber>>> rangeExpression,
            PositionType position = PositionType.Bottom,
            int decimalPlaces = 3)
            : base(vm, valueExpression, rangeExpression, position, decimalPlaces)
        {
        }
    }
}
