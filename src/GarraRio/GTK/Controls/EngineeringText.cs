using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reflection;
using System.Reactive.Linq;
namespace GarraRio.GTK.Controls
{
    public class EngineeringText<TViewModel> : Entry where TViewModel : ViewModelBase
    {
        private int _numDigits;

        /// <summary>
        /// Ensure that the UI gets updated on the main thread.
        /// </summary>
        protected readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName); // cache this ISynchronizer value, we get called a lot

        /// <summary>
        /// Resolves the displayed resource strings.
        /// </summary>
        protected readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        protected readonly TViewModel ViewModel;
        protected PropertyInfo ValueInfo;

        protected readonly Func<string, string> ConvertUp;
        protected readonly CompositeDisposable Disposable = new CompositeDisposable();

        /// <summary>
        /// <para>Read-only version of Entry that displays EngineeringNumber values</para>
        /// </summary>
        /// <param name="vm">The viewmodel that will be used to retrieve the value from</param>
        /// <param name="valueExpression">The expression used for retrieving the value from the viewmodel</param>
        /// <param name="numDigits">The number of digits you wish the text to display by default</param>
        public EngineeringText(TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression, int numDigits = 3)
            : this(vm, valueExpression, null, numDigits)
        {
        }

        /// <summary>
        /// <para>Read-only version of Entry that displays EngineeringNumber values</para>
        /// </summary>
        /// <param name="vm">The viewmodel that will be used to retrieve the value from</param>
        /// <param name="valueExpression">The expression used for retrieving the value from the viewmodel</param>
        /// <param name="convertUp">A delegate applied to the localized text before it is displayed</param>
        /// <param name="numDigits">The number of digits you wish the text to display by default</param>
        public EngineeringText(TViewModel vm,
            Expression<Func<TViewModel, EngineeringNumber>> valueExpression, Func<string, string> convertUp,
            int numDigits = 3)
        {
            if (vm == null) throw new ArgumentNullException(nameof(vm));
            if (valueExpression == null) throw new ArgumentNullException(nameof(valueExpression));

            ViewModel = vm;

            // This accepts both x => x.Prop and a converted form such as x =>
            // (EngineeringNumber)x.Prop, where the member sits inside a UnaryExpression.
            ValueInfo = (valueExpression.Body as MemberExpression ?? (valueExpression.Body as UnaryExpression)?.Operand as MemberExpression)?
                                     .Member as PropertyInfo;

            // Fields, method calls and nested expressions are rejected here, because only a
            // property can be both read and written through ValueInfo.
            if (ValueInfo == null) throw new ArgumentException(nameof(valueExpression));

            // A null converter becomes the identity, so callers can always call ConvertUp.
            ConvertUp = convertUp ?? (s => s);

            _numDigits = numDigits;

            // The text is refreshed when the bound property changes and also when the culture
            // changes, so the localized formatting follows the current language.
            Disposable.Add(vm.WhenPropertyChanged.Where(a => a.Equals(ValueInfo.Name))
                         .Merge(Localizer.CultureChanged.Select(a => a.Name))
                         .Subscribe(a => UpdateFromViewModel()));

            // Editing is off by default. EngineeringEntry turns it back on.
            IsEditable = false;
        }
        /// <summary>
        /// The number of digits that the text control should render with
        /// </summary>
        public int NumDigits
        {
            get { return _numDigits; }
            set
            {
                // Setting the same digit count does not reformat the text.
                if (_numDigits == value) return;
                _numDigits = value;
                UpdateFromViewModel();
            }
        }
        protected virtual void UpdateFromViewModel()
        {
            // The value is read on the calling thread, and only the text assignment is marshalled
            // to the main thread.
            var xEng = ValueInfo.GetValue(ViewModel) as EngineeringNumber;
            Synchronizer.InvokeOnMainThread(() =>
            {
                if (xEng == null)
                {
                    // A null value shows a placeholder resource instead of a number.
                    Text = ConvertUp(Localizer.GetString("CommonTerms.--.--"));
                    return;
                }

                var xText = xEng.ToResourceString(_numDigits, false);
                // A formatted value that contains "---" is shown as the empty-term resource, not
                // as the raw dashes.
                Text = ConvertUp(Localizer.GetString(xText.Contains("---")
                    ? "CommonTerms.Empty"
                    : xText));
            });
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
