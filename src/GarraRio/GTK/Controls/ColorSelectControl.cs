/*
 * Shows a view-model Color property as a button's background colour and lets the user change it
 * through a popover. The constructor pulls the PropertyInfo out of the value expression, paints
 * the button once on the main thread, and repaints whenever the view model reports a change to
 * that property. A left click fills the popover with a ColorSelectBody, which reacts to picks and
 * calls back into HidePopover to close. Subscriptions, the popover, the body and CSS providers all
 * go into one CompositeDisposable that is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

using Velbebex.Services.PopupService;
using GarraRio.GTK.Controls.Themed;

using GarraRioViews;
namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// A colour-swatch button whose fill follows one Color property of TViewModel.
    /// </summary>
    public class ColorSelectControl<TViewModel> : SelectedButton
        where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds every subscription, child and CSS provider this control creates, so one Dispose
        /// releases them together.
        /// </summary>
        private readonly CompositeDisposable disposables;
        private readonly ISynchronizer synchronizer;
        private Color currentColor;
        private readonly ColorSelectBody<TViewModel> colorSelectBody;
        private readonly ThemedPopover popover;
        
        /// <summary>
        /// The body is built before the expression is checked, and its close callback is
        /// HidePopover, so a pick inside the popover closes it. The optional positions argument is
        /// not used by this constructor.
        /// </summary>
        public ColorSelectControl(TViewModel vm, Expression<Func<TViewModel, Color>> valueExpression, IList<IPopupPosition> positions = null)
        {
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

            disposables = new CompositeDisposable();
            Margin = 1;

            colorSelectBody = new ColorSelectBody<TViewModel>(vm, valueExpression, () => HidePopover());
            disposables.Add(colorSelectBody);

            // Accepts either a plain member access (vm => vm.Color) or one wrapped in a conversion
            // node, where the member sits under the unary operand. Anything that is not a
            // property, such as a field or a method call, leaves propertyInfo null and throws.
            var memberExpression = valueExpression.Body as MemberExpression ?? ((valueExpression.Body as UnaryExpression)?.Operand as MemberExpression);
            var propertyInfo = memberExpression?.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException(nameof(valueExpression));
            }

            // The first paint is queued on the main thread rather than run inline, so the widget
            // is touched only from the UI thread.
            synchronizer.InvokeOnMainThread(() => StyleChanged(propertyInfo, vm));

            // Only change notifications whose name matches this property get through, and each is
            // moved to the main scheduler before the button is repainted.
            disposables.Add(vm.WhenPropertyChanged
                .Where(name => name.Equals(propertyInfo.Name))
                .ObserveOn(synchronizer.MainScheduler)
                .Subscribe(name => StyleChanged(propertyInfo, vm)));

            // The popover is anchored to this button and opens below it.
            popover = new ThemedPopover(this)
            {
                Position = Gtk.PositionType.Bottom,
                Child = colorSelectBody
            };
            disposables.Add(popover);

            // Show popup when self is clicked.
            ButtonReleaseEvent += PopoverButtonReleased;

            // Dispose
            disposables.Add(Disposable.Create(() => ButtonReleaseEvent -= PopoverButtonReleased));
        }

        private void PopoverButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 1 (normally the left mouse button) opens the popover; other buttons are
            // ignored.
            if (args.Event.Button != 1)
            {
                return;
            }

            ShowPopover();
        }

        /// <summary>
        /// The body first re-reads the current colour and marks the matching swatch, then its input
        /// reactor is reset, and only then is the popover shown, so it never opens with a stale
        /// selection.
        /// </summary>
        public void ShowPopover()
        {
            colorSelectBody.PrepareForShow();
            colorSelectBody.ResetInput();
            popover.ShowAll();
        }

        public void HidePopover()
        {
            popover.Hide();
        }

        private void StyleChanged(PropertyInfo propertyInfo, TViewModel vm)
        {
            // A null result leaves the current colours unchanged; otherwise the boxed value is
            // unboxed as Color and applied.
            var value = propertyInfo?.GetValue(vm);

            if (value != null)
            {
                var color = (Color)value;
                SetColor(color);
            }
        }

        public void SetColor(string cssColor)
        {
            SetBackgroundColor(cssColor);
        }

        public void SetColor(Color velbebexColor)
        {
            SetBackgroundColor(ColorExtensions.ToCssString(velbebexColor));
        }

        /// <summary>
        /// The class is always removed first and added back only when selected, so button_selected
        /// appears at most once and matches the flag.
        /// </summary>
        protected override void UpdateButtonSelectedStylePerFlag(bool isSelected)
        {
            if (StyleContext.HasClass("button_selected"))
            {
                StyleContext.RemoveClass("button_selected");
            }

            if (isSelected)
            {
                StyleContext.AddClass("button_selected");
            }
        }

        /// <summary>
        /// Each call builds and applies a new ThemeCssProvider under the button_normal class and
        /// keeps it in disposables until Dispose.
        /// </summary>
        private void SetBackgroundColor(string color)
        {
            var classes = new[]
            {
                "button_normal"
            };

            currentColor = Color.FromCss(color);
            float brightness = currentColor.GetBrightness();
            string fgColor = "black";

            // The text colour is picked for contrast with the fill: a brightness of 0.3 gives
            // white text, while 0.5 or more keeps black.
            if (brightness < 0.5)
            {
                fgColor = "white";
            }

            // Only the two placeholders below are filled here; the other {{...}} tokens in the
            // template are handed on to ThemeCssProvider unchanged.
            string rConstructedStyle = colorSelectControlStyle
                .Replace("{{BackgroundColor}}", color)
                .Replace("{{ForegroundColor}}", fgColor);

            var themedCssWidget = new ThemeCssProvider(rConstructedStyle, null);
            disposables.Add(themedCssWidget);
            themedCssWidget.ThemeWidget(this, classes, false);
        }

        private string colorSelectControlStyle => @"
.button_normal {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  border-color: {{ButtonNormalBorderColor}};
  background-color: {{BackgroundColor}};
  color: {{ForegroundColor}};
  font-size: {{$mediumFont}};
}

.button_selected {
  border-width: 4px;  
  border-style: double;
  border-color: {{ButtonHoverBackgroundColor}};
}

";

        /// <summary>
        /// The popover is hidden before the disposables are released, and the base class is
        /// disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HidePopover();
                disposables.Dispose();
            }
    
            base.Dispose(disposing);
        }

    }
}
