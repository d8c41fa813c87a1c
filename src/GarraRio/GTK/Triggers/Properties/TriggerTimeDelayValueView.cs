/*
 * Presents a trigger's time delay as a value label between minus and plus buttons. The value comes
 * from a CalculatorEntry bound to TimeDelay and Range. The buttons call PreviousTimeDelay and
 * NextTimeDelay, releasing the primary mouse button on the value opens the entry's popup, and the
 * group's sensitivity follows IsEnabled. The whole view hides when the trigger type is None and
 * reappears for any other type. Widgets, bindings and the entry share a CompositeDisposable that
 * Dispose releases.
 */
using System;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using Definitions = GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerTimeDelayValueView : VBox
    {
        private readonly TriggerTimeDelayValueViewModel _viewModel;
        private PlusMinusGroup _timeDelayGroup;
        private CalculatorEntry<TriggerTimeDelayValueViewModel> _entry;
        private EventBox _timeDelayEventBox;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Resolved from the IoC container when the field is initialized, which happens before
        /// CreateControls reads strings from it.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        public TriggerTimeDelayValueView(TriggerTimeDelayValueViewModel vm, int widthRequest) : base(false, 0)
        {
            WidthRequest = widthRequest;
            _viewModel = vm;
            CreateControls();
            SetupBindings();

            _viewModel.Invalidate();
        }

        private void CreateControls()
        {
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;

            // Two formatters are supplied, one fixed at 3 SI decimal places and one at 4
            // significant figures. Both receive the same localized CommonTerms string.
            _entry = new CalculatorEntry<TriggerTimeDelayValueViewModel>(_viewModel, vm => vm.TimeDelay, vm => vm.Range, NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 3, _localizer.GetString("CommonTerms.--.--")), NumberFormatSignificantFigures.CreateSignificantFigures(() => 4, _localizer.GetString("CommonTerms.--.--")), PositionType.Bottom, false, null, false);

            _disposables.Add(_entry);

            // This is the width left for the value after the two side buttons. With a widthRequest
            // of 87, the label gets 87 minus twice ButtonWidth.
            var clipLabel = _entry.CreateClipRightLabel(WidthRequest - 2*Definitions.UpDownGroupDimensions.ButtonWidth);
            _disposables.Add(clipLabel);

            _timeDelayEventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            _disposables.Add(_timeDelayEventBox);

            _timeDelayEventBox.Add(clipLabel);
            _timeDelayEventBox.ButtonReleaseEvent += TimeDelaySelectAllEvent_OnButtonReleaseEvent;

            // The clickable event box is wrapped in one more EventBox that fills vertically, and
            // the group places that wrapper between its buttons.
            _timeDelayGroup = new PlusMinusGroup(new EventBox 
                    { 
                        Child = _timeDelayEventBox,
                        Valign = Align.Fill
                    }, 
                _viewModel.PreviousTimeDelay, _viewModel.NextTimeDelay,
                Definitions.UpDownGroupDimensions.ButtonWidth, Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true,
            };

            _disposables.Add(_timeDelayGroup);

            _entry.StyleContext.AddClass("velbebex_medium_font_size");

            PackStart(_timeDelayGroup, true, true, 0);
        }

        private void SetupBindings()
        {
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.TriggerType, this.OnTriggerTypeChanged));
            _disposables.Add(_timeDelayGroup.AttachPropertyUp(_viewModel, () => _timeDelayGroup.Sensitive, () => _viewModel.IsEnabled));
        }

        private void OnTriggerTypeChanged(Velbebex.Interfaces.Triggers.TriggerType triggerType)
        {
            // For None, Hide hides only this box. For every other type, ShowAll makes the box and
            // all of its children visible.
            if (triggerType == Velbebex.Interfaces.Triggers.TriggerType.None)
            {
                this.Hide();
            }
            else
            {
                this.ShowAll();
            }
        }

        private void TimeDelaySelectAllEvent_OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button; releases of any other button do not open the
            // popup.
            if (args.Event.Button == 1)
            {
                _entry.ShowPopup();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is unhooked before the disposables release the event box it was
                // attached to.
                _timeDelayEventBox.ButtonReleaseEvent -= TimeDelaySelectAllEvent_OnButtonReleaseEvent;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
