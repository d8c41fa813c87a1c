/*
 * Builds a vertical box with a caption label above a plus/minus control, whose middle is a
 * clickable value label. A left-click on that label opens a calculator popover built from the view
 * model, the value expression and the range expression. The decrement and increment commands are
 * handed to PlusMinusGroup. The label's width follows the group's allocation so that it fills the
 * space left by the two buttons. Every child widget, each handler removal and the theme provider
 * are gathered in _subscribers, so disposing the box tears all of them down in one call.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows.Input;
using Gtk;
using Velbebex;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.Services.Engineering;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.ReferenceWaveforms
{
    public class LabelledPlusMinusValueCalculatorBox<TValueSourceViewModel> : VBox
        where TValueSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds children, handler removals and the theme provider; it is disposed from
        /// Dispose(true).
        /// </summary>
        private readonly CompositeDisposable _subscribers = new CompositeDisposable();

        private readonly Widget _clipInputBox;
        private readonly CalculatorEntryPopover<TValueSourceViewModel> _clipLabel;

        public Label CaptionLabel { get; }
        public PlusMinusGroup PlusMinusGroup { get; }

        public LabelledPlusMinusValueCalculatorBox(bool homogeneous, int spacing,
            TValueSourceViewModel calculatorValueSourceViewModel,
            Expression<Func<TValueSourceViewModel, EngineeringNumber>> calculatorValueExpression,
            Expression<Func<TValueSourceViewModel, Range<EngineeringNumber>>> calculatorRangeExpression,
            ICommand valueDecrementCommand, ICommand valueIncrementCommand, int decimalPlaces = 3)
            : base(homogeneous, spacing)
        {
            CaptionLabel = new Label();
            _subscribers.Add(this.CaptionLabel);
            CaptionLabel.Halign = Align.Start;

            PackStart(CaptionLabel, false, false, 0);

            _clipLabel = new CalculatorEntryPopover<TValueSourceViewModel>(calculatorValueSourceViewModel,
                calculatorValueExpression, calculatorRangeExpression, PositionType.Bottom, decimalPlaces);
            _subscribers.Add(_clipLabel);
            _clipInputBox = GtkHelpers.CreateClipRightLabel(_clipLabel);
            _subscribers.Add(_clipInputBox);

            // A plain Label has no window of its own to receive button events, so it is wrapped in
            // an EventBox that catches the release.
            var eventbox = new EventBox()
            {
                Child = _clipInputBox,
            };
            _subscribers.Add(eventbox);
            eventbox.ButtonReleaseEvent += OnButtonRelease;

            // Removes the release handler when _subscribers is disposed.
            _subscribers.Add(Disposable.Create(() => eventbox.ButtonReleaseEvent -= OnButtonRelease));

            PlusMinusGroup = new PlusMinusGroup(eventbox, valueDecrementCommand, valueIncrementCommand);
            PlusMinusGroup.Halign = Align.Start;
            _subscribers.Add(PlusMinusGroup);

            PackStart(PlusMinusGroup, false, false, 0);
            PlusMinusGroup.WidthRequest = 100;
            PlusMinusGroup.HeightRequest = 24;
            // This handler is removed by UninitialiseComponents, which is registered with
            // _subscribers just below.
            PlusMinusGroup.SizeAllocated += OnPlusMinusGroupSizeAllocated;

            _subscribers.Add(Disposable.Create(UninitialiseComponents));

            this.Visible = true;

            var themedProvider = new ThemedCssProvider();
            _subscribers.Add(themedProvider);
            themedProvider.ThemeWidget(CaptionLabel, "velbebex_medium_font_size");
        }

        private void OnPlusMinusGroupSizeAllocated(object o, SizeAllocatedArgs args)
        {
            // Example: a 100-pixel allocation with two 24-pixel buttons gives 100 - 24 - 24 - 8 =
            // 44 pixels for the value label.
            var newWidth = args.Allocation.Width - PlusMinusGroup.UpButton.AllocatedWidth - PlusMinusGroup.DownButton.AllocatedWidth - 8;

            // Setting WidthRequest queues a new allocation, so without this equality check each
            // allocation would trigger another one.
            if (_clipInputBox.WidthRequest == newWidth)
            {
                return;
            }

            _clipInputBox.WidthRequest = newWidth;
            PlusMinusGroup.ResizeChildren();
        }

        private void OnButtonRelease(object o, ButtonReleaseEventArgs args)
        {
            // Only button 1, the primary button, opens the popover; other buttons are ignored.
            if (args.Event.Button != 1)
            {
                return;
            }

            _clipLabel.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscribers.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UninitialiseComponents()
        {
            PlusMinusGroup.SizeAllocated -= OnPlusMinusGroupSizeAllocated;
        }
    }
}
