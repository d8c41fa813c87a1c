/*
 * Builds the amplitude editor for the demo signals panel: a localized label above a plus/minus
 * control whose centre is a calculator entry bound to the view model's Amplitude and limited by
 * its Range. The constructor creates the widgets before the bindings, because CreateBindings uses
 * _label and _control, and it calls Invalidate on the view model only after both. A primary-button
 * release on the event box wrapped around the entry opens the entry's calculator popup. The child
 * controls, the CSS provider and the bindings all go into one CompositeDisposable, which Dispose
 * releases after unhooking the click handler.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.DemoSignals;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using static Velbebex.MVVM.GTK.GLibLocalizationExtensions;

namespace GarraRio.GTK.DemoSignals
{
    public class DemoSignalsAmplitudeView : Grid
    {
        private const string TitleStringKey = "SigGen.AmplitudeLabel";

        private readonly DemoSignalsAmplitudeViewModel _vm;
        
        private PlusMinusGroup _control;
        private CalculatorEntry<DemoSignalsAmplitudeViewModel> _entry;
        private Label _label;
        private EventBox _eventBox;

        /// <summary>
        /// Owns the entry, the plus/minus control, the CSS provider and the three bindings, so a
        /// single Dispose call releases all of them.
        /// </summary>
        private readonly CompositeDisposable _disposables = [];

        public DemoSignalsAmplitudeView(DemoSignalsAmplitudeViewModel vm)
        {
            _vm = vm;
            InitializeComponents();
            CreateBindings();            
            // Runs last so that the visibility, sensitivity and label bindings are already
            // attached when the view model is invalidated.
            _vm.Invalidate();
        }

        private void InitializeComponents()
        {
            _label = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5                
            };

            // The first selector names the property that holds the value and the second names its
            // allowed range; the frequency and offset views use the same construction with
            // different selectors.
            _entry = new CalculatorEntry<DemoSignalsAmplitudeViewModel>(_vm, vm => vm.Amplitude, vm => vm.Range);
            _disposables.Add(_entry);

            // Note: To mimic a custom slider input while still looking like a text box, we need to have an event
            // box for the text entry area for the calculator popup to work.
            _eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };

            _eventBox.Add(_entry);
            // The click is caught on the event box rather than on the entry itself, and Dispose
            // removes this handler again.
            _eventBox.ButtonReleaseEvent += HandleButtonReleased;
            
            // The event box, not the bare entry, becomes the middle of the group, with the view
            // model's Previous and Next passed in beside it.
            _control = new PlusMinusGroup(_eventBox, _vm.Previous, _vm.Next, UpDownGroupDimensions.ButtonWidth,
                11, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Start,
                WidthRequest = 128
            };
            _disposables.Add(_control);
            
            ThemedCssProvider themedCssProvider = new();
            _disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(_label);
            _entry.StyleContext.AddClass("velbebex_medium_font_size");
            
            // The label spans three columns of row 0 and the control two columns of row 1, so the
            // label sits above the control.
            this.Attach(_label, 0, 0, 3, 1);
            this.Attach(_control, 0, 1, 2, 1);
        }

        private void CreateBindings()
        {
            _disposables.Add(_label.Localize(TitleStringKey));
            // Visibility of the whole view follows Available, while only the control's sensitivity
            // follows IsCalculatorEnabled, so a disabled calculator leaves the label unaffected.
            _disposables.Add(this.AttachPropertyUp(_vm, () => Visible, () => _vm.Available));
            _disposables.Add(_control.AttachPropertyUp(_vm, () => Sensitive, () => _vm.IsCalculatorEnabled));
        }

        private void HandleButtonReleased(object s, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1)
            {
                // Not a left mouse button click, leave
                return;
            }
            
            // Only a release of button 1 reaches this call.
            _entry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                // The event box is not in _disposables, so its handler is detached explicitly
                // before the rest is disposed.
                _eventBox.ButtonReleaseEvent -= HandleButtonReleased;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
