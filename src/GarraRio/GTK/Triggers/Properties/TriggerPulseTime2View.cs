/*
 * Builds the second pulse-time editor: a vertical box with a fixed, localised header above a
 * plus/minus group wrapping a clipped calculator entry bound to PulseTime and Range. Widgets are
 * built first, then the bindings are attached, and Invalidate on the view model is called last.
 * Unlike the first pulse-time view, the header key never changes, and the group's sensitivity
 * follows IsEnabled rather than IsAvailable. The group itself is added to _disposer. A left-button
 * release on the entry area opens the calculator popup, and Dispose detaches that handler before
 * releasing _disposer.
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
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerPulseTime2View : VBox
    {
        private readonly TriggerPulseTime2ViewModel _vm;
        /// <summary>
        /// Holds the calculator entry, clipped label, plus/minus group, theme provider and both
        /// bindings.
        /// </summary>
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private PlusMinusGroup _upDownGroup;
        private CalculatorEntry<TriggerPulseTime2ViewModel> _calculatorEntry;
        private Label _lblHeader;
        private EventBox _eventBox;

        public TriggerPulseTime2View(TriggerPulseTime2ViewModel vm, int widthRequest) : base(false, 0)
        {
            // Set before ConstructPieces, because the clipped label's width is computed from
            // WidthRequest.
            WidthRequest = widthRequest;

            _vm = vm;
            ConstructPieces();
            WireEvents();

            // Called after WireEvents, so the sensitivity binding is already in place when it
            // runs.
            _vm.Invalidate();
        }

        private void ConstructPieces()
        {
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;
            _lblHeader = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
            };
            PackStart(_lblHeader, true, true, 0);

            _calculatorEntry = new CalculatorEntry<TriggerPulseTime2ViewModel>(_vm,
                vm => vm.PulseTime, vm => vm.Range, PositionType.Bottom, 3);
            _disposer.Add(_calculatorEntry);
            // Width left after two ButtonWidth buttons; for example, 180 with a ButtonWidth of 25
            // gives 130.
            var calcEntryLabel = GtkHelpers.CreateClipRightLabel(_calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            _disposer.Add(calcEntryLabel);

            _eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true,
            };
            // The EventBox supplies the input window that lets the label receive clicks.
            _eventBox.Add(calcEntryLabel);
            _eventBox.ButtonReleaseEvent += EventBoxOnButtonReleaseEvent;

            // The previous and next members of the view model are passed to the group, which
            // surrounds the event box.
            _upDownGroup = new PlusMinusGroup(_eventBox, _vm.PreviousPulseTime, _vm.NextPulseTime, Definitions.UpDownGroupDimensions.ButtonWidth,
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
            // The "Triggers.Time2" key is fixed, so the header text does not depend on any
            // view-model state.
            _disposer.Add(_lblHeader.Localize("Triggers.Time2", false));
            // Greys out the plus/minus group whenever IsEnabled is false.
            _disposer.Add(_upDownGroup.AttachPropertyUp(_vm, () => _upDownGroup.Sensitive, () => _vm.IsEnabled));
        }

        private void EventBoxOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Only the primary button (1) opens the popup.
            if (args.Event.Button == 1)
                _calculatorEntry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached here because the subscription is not registered in _disposer.
                _eventBox.ButtonReleaseEvent -= EventBoxOnButtonReleaseEvent;
                _disposer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
