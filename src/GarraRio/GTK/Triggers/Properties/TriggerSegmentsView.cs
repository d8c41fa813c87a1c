/*
 * Builds a segment-count editor on a Grid: a title label in row 0 and, in row 1, a plus/minus
 * group around a calculator entry bound to Segments and Range. The entry sits directly inside an
 * EventBox, with no clipping label, and the button sizes 20 and 11 are passed as literals. Widgets
 * are built first, then the bindings, and Invalidate on the view model is called last. The whole
 * view's Visible follows IsAvailable. The click handler's removal is registered in _disposer, so
 * Dispose only needs to release that one collection.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Triggers.Properties;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerSegmentsView : Grid
    {
        private readonly TriggerSegmentsViewModel _vm;
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private Label _lblTitle;
        private PlusMinusGroup _upDownGroup;
        private CalculatorEntry<TriggerSegmentsViewModel> _calculatorEntry;
        private EventBox _eventBox;

        public TriggerSegmentsView(TriggerSegmentsViewModel vm)
        {
            _vm = vm;
            ConstructPieces();
            WireEvents();

            _vm.Invalidate();
        }

        private void ConstructPieces()
        {
            // Spaces this editor from whatever sits above it in the parent.
            MarginTop = 15;
            _lblTitle = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            _calculatorEntry = new CalculatorEntry<TriggerSegmentsViewModel>(_vm,
                vm => vm.Segments, vm => vm.Range, PositionType.Bottom, 3);

            // The EventBox gives the calculator entry an input window so a button release anywhere
            // on it can open the popup.
            _eventBox = new EventBox
            {
                Child = _calculatorEntry,
                HeightRequest = 22
            };

            _eventBox.ButtonReleaseEvent += EventBoxOnButtonReleaseEvent;

            // Registering the unsubscribe as a disposable lets _disposer.Dispose detach the
            // handler, so Dispose needs no separate -= step.
            _disposer.Add(Disposable.Create(() => _eventBox.ButtonReleaseEvent -= EventBoxOnButtonReleaseEvent));
            // 20 and 11 are passed where the other trigger views pass the ButtonWidth and
            // PlusMinusButtonPanelImageSize definitions.
            _upDownGroup = new PlusMinusGroup(_eventBox, _vm.Previous, _vm.Next, 20, 11, false, true)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 22
            };

            // Column 0: row 0 holds the title and row 1 the group, each one cell wide and one cell
            // high.
            Attach(_lblTitle, 0, 0, 1, 1);
            Attach(_upDownGroup, 0, 1, 1, 1);

            _disposer.Add(_lblTitle);
            _disposer.Add(_upDownGroup);
            _disposer.Add(_calculatorEntry);

            WireCss();
        }

        private void WireCss()
        {
            var header = new ThemedCssProvider();
            header.ThemeWidget(_lblTitle);
            _disposer.Add(header);
        }

        private void WireEvents()
        {
            _disposer.Add(_lblTitle.Localize("Triggers.TriggerSegments", false));
            // Shows or hides the whole grid, not just the group, as IsAvailable changes.
            _disposer.Add(_vm.AttachMethodUp(() => _vm.IsAvailable, b => Visible = b));
        }
        
        private void EventBoxOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Only a primary-button (1) release opens the calculator popup.
            if (args.Event.Button == 1)
                _calculatorEntry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            // The disposables are released only when disposing is true, not from the finalizer.
            if (disposing)
                _disposer.Dispose();
            base.Dispose(disposing);
        }
    }
}
