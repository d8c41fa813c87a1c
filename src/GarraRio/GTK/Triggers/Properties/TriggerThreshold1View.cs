/*
 * Builds the first threshold editor: a vertical box with a header label above a plus/minus group
 * wrapping a clipped calculator entry bound to Threshold1 and Range. After the width is stored,
 * the widgets are built and the bindings attached, and Invalidate on the view model is called
 * last. The header text is rebuilt from IsTwoAvailable through a threshold label converter, and
 * the group's sensitivity follows IsAvailable. Compared with the pulse-time views, the box aligns
 * to the start, expands vertically and has a top margin of 15. Dispose detaches the click handler
 * and releases _disposer.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using Definitions = GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerThreshold1View : VBox
    {
        /// <summary>
        /// One localizer, resolved from the default IoC container, is shared by all instances and
        /// is read in GetHeaderText.
        /// </summary>
        private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly TriggerThreshold1ViewModel _vm;
        /// <summary>
        /// Owns the entry, clipped label, plus/minus group, theme provider and both bindings.
        /// </summary>
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private PlusMinusGroup _upDownGroup;        
        private CalculatorEntry<TriggerThreshold1ViewModel> _calculatorEntry;
        private Label _lblHeader;
        private EventBox _eventBox;

        public TriggerThreshold1View(TriggerThreshold1ViewModel vm, int widthRequest) : base(false, 0)
        {
            // Must precede ConstructPieces, which derives the label width from WidthRequest.
            WidthRequest = widthRequest;

            _vm = vm;
            ConstructPieces();
            WireEvents();

            // Runs after WireEvents so that both bindings see whatever it raises.
            _vm.Invalidate();
        }

        private void ConstructPieces()
        {
            Valign = Align.Center;
            Vexpand = true;
            Halign = Align.Start;
            Hexpand = false;
            MarginTop = 15;
            _lblHeader = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
            };
            PackStart(_lblHeader, true, true, 0);

            _calculatorEntry = new CalculatorEntry<TriggerThreshold1ViewModel>(_vm,
                vm => vm.Threshold1, vm => vm.Range, PositionType.Bottom, 3);
            _disposer.Add(_calculatorEntry);
            // Two ButtonWidth buttons are subtracted; for example, 240 with a ButtonWidth of 30
            // leaves 180 for the label.
            var calcEntryLabel = GtkHelpers.CreateClipRightLabel(_calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            _disposer.Add(calcEntryLabel);

            _eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true,
            };
            // The label gets clicks through the EventBox, because a plain label has no input
            // window of its own.
            _eventBox.Add(calcEntryLabel);
            _eventBox.ButtonReleaseEvent += EventBoxOnButtonReleaseEvent;

            // The group surrounds the event box and receives PreviousThreshold and NextThreshold
            // from the view model.
            _upDownGroup = new PlusMinusGroup(_eventBox, _vm.PreviousThreshold, _vm.NextThreshold, Definitions.UpDownGroupDimensions.ButtonWidth,
                Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true,
            };
            _disposer.Add(_upDownGroup);

            var header = new ThemedCssProvider();
            _disposer.Add(header);
            header.ThemeWidget(_lblHeader);
            _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            PackStart(_upDownGroup, true, true, 0);
        }

        private void WireEvents()
        {
            // GetHeaderText is re-run whenever IsTwoAvailable changes.
            _disposer.Add(_lblHeader.Localize(() => _lblHeader.Text, _vm, new Expression<Func<object>>[] { () => _vm.IsTwoAvailable }, GetHeaderText));
            // The plus/minus group is only sensitive while IsAvailable is true.
            _disposer.Add(_upDownGroup.AttachPropertyUp(_vm, () => _upDownGroup.Sensitive, () => _vm.IsAvailable));
        }

        private void EventBoxOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary button; other buttons are ignored.
            if (args.Event.Button == 1)
                _calculatorEntry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This handler was added with += and is not tracked by _disposer, so it is removed
                // by hand.
                _eventBox.ButtonReleaseEvent -= EventBoxOnButtonReleaseEvent;
                _disposer.Dispose();
            }

            base.Dispose(disposing);
        }

        private string GetHeaderText(object[] args)
        {
            // The args array is not used; the current IsTwoAvailable value selects a threshold
            // localisation key, which the shared localizer resolves.
            return "\\{}" + _localizer.GetString(TriggerLocalisations.ThresholdLabelConverter(_vm.IsTwoAvailable));
        }
    }
}
