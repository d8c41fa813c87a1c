/*
 * Builds a pulse-time editor: a vertical box with a header label above a plus/minus group whose
 * centre is a calculator entry bound to the view model's PulseTime and Range. The constructor
 * first stores the width, then builds the widgets, then attaches bindings, and only then calls
 * Invalidate on the view model. The header text is recomputed from IsTwoAvailable, and the group's
 * sensitivity follows IsAvailable. A left-button release on the entry area opens the calculator
 * popup. Dispose detaches that handler and releases everything collected in _disposer.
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
    public class TriggerPulseTime1View : VBox
    {
        /// <summary>
        /// Resolved once per type from the default IoC container and shared by every instance;
        /// GetHeaderText is its only user here.
        /// </summary>
        private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly TriggerPulseTime1ViewModel _vm;
        /// <summary>
        /// Collects the calculator entry, clipped label, theme provider and both bindings so that
        /// one Dispose call releases them together.
        /// </summary>
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private PlusMinusGroup _upDownGroup;        
        private CalculatorEntry<TriggerPulseTime1ViewModel> _calculatorEntry;
        private Label _lblHeader;
        private EventBox _eventBox;

        public TriggerPulseTime1View(TriggerPulseTime1ViewModel vm, int widthRequest) : base(false, 0)
        {
            // Must be set before ConstructPieces, which reads WidthRequest to size the clipped
            // entry label.
            WidthRequest = widthRequest;

            _vm = vm;
            ConstructPieces();
            WireEvents();

            // Runs after the bindings exist, so anything it raises reaches the header and
            // sensitivity bindings.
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

            _calculatorEntry = new CalculatorEntry<TriggerPulseTime1ViewModel>(_vm,
                vm => vm.PulseTime, vm => vm.Range, PositionType.Bottom, 3);
            _disposer.Add(_calculatorEntry);
            // Reserves room for two buttons of ButtonWidth each; for example, a width of 200 with
            // a ButtonWidth of 30 leaves 140 for the label.
            var calcEntryLabel = GtkHelpers.CreateClipRightLabel(_calculatorEntry, WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            _disposer.Add(calcEntryLabel);

            _eventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true,
            };
            // A plain label has no input window of its own, so the EventBox gives the clipped
            // label an area that receives button releases.
            _eventBox.Add(calcEntryLabel);
            _eventBox.ButtonReleaseEvent += EventBoxOnButtonReleaseEvent;

            // The group wraps the event box and is handed the view model's PreviousPulseTime and
            // NextPulseTime members.
            _upDownGroup = new PlusMinusGroup(_eventBox, _vm.PreviousPulseTime, _vm.NextPulseTime, Definitions.UpDownGroupDimensions.ButtonWidth,
                Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true,
            };

            var header = new ThemedCssProvider();
            _disposer.Add(header);
            header.ThemeWidget(_lblHeader);
            _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            PackStart(_upDownGroup, true, true, 0);
        }

        private void WireEvents()
        {
            // Re-evaluates GetHeaderText whenever IsTwoAvailable changes, so the header tracks
            // that flag.
            _disposer.Add(_lblHeader.Localize(() => _lblHeader.Text, _vm, new Expression<Func<object>>[] { () => _vm.IsTwoAvailable }, GetHeaderText));
            _disposer.Add(_upDownGroup.AttachPropertyUp(_vm, () => _upDownGroup.Sensitive, () => _vm.IsAvailable));
        }

        private void EventBoxOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // GDK numbers the primary button 1, so middle and right clicks do not open the popup.
            if (args.Event.Button == 1)
                _calculatorEntry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removed explicitly because the handler was attached with += and is not held in
                // _disposer.
                _eventBox.ButtonReleaseEvent -= EventBoxOnButtonReleaseEvent;
                _disposer.Dispose();
            }

            base.Dispose(disposing);
        }

        private string GetHeaderText(object[] args)
        {
            // The args array is ignored; the current IsTwoAvailable value picks a localisation
            // key, which the shared localizer turns into text.
            return "\\{}" + _localizer.GetString(TriggerLocalisations.PulseTimeLabelConverter(_vm.IsTwoAvailable));
        }
    }
}
