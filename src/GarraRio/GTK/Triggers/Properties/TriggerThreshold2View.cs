/*
 * Presents the second trigger threshold as a header label above a plus/minus group, with the
 * current value shown in a clipped label between the two buttons. The CalculatorEntry is bound to
 * the view model's Threshold2 and Range. The minus and plus buttons call PreviousThreshold and
 * NextThreshold, and releasing the primary mouse button on the value opens the entry's popup. The
 * group's sensitivity follows IsAvailable. The entry, the label, the group, the theme provider and
 * the bindings share one CompositeDisposable, which Dispose releases after unhooking the click
 * handler.
 */
using System;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers;
using Definitions = GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Triggers.Properties
{
    public class TriggerThreshold2View : VBox
    {
        private readonly TriggerThreshold2ViewModel _viewModel;
        private PlusMinusGroup _threshold2Group;
        private CalculatorEntry<TriggerThreshold2ViewModel> _entry;
        private Label _headerLabel;
        private EventBox _thresholdEventBox;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// WidthRequest is set before CreateControls because the width of the clipped label is
        /// derived from it.
        /// </summary>
        public TriggerThreshold2View(TriggerThreshold2ViewModel vm, int widthRequest) : base(false, 0)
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
            MarginTop = 15;

            _headerLabel = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };
            PackStart(_headerLabel, true, true, 0);

            _entry = new CalculatorEntry<TriggerThreshold2ViewModel>(_viewModel, vm => vm.Threshold2, vm => vm.Range);

            _disposables.Add(_entry);

            // The value label gets the width left over after the two side buttons. For example, a
            // widthRequest of 100 with a ButtonWidth of 20 leaves 100 - 2*20 = 60.
            var clipLabel = _entry.CreateClipRightLabel(WidthRequest - 2 * Definitions.UpDownGroupDimensions.ButtonWidth);
            _disposables.Add(clipLabel);

            _thresholdEventBox = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };

            _thresholdEventBox.Add(clipLabel);
            // This handler is removed again in Dispose, before the disposables are released.
            _thresholdEventBox.ButtonReleaseEvent += ThresholdSelectAllEvent_OnButtonReleaseEvent;

            _threshold2Group = new PlusMinusGroup(_thresholdEventBox, _viewModel.PreviousThreshold, _viewModel.NextThreshold,
                Definitions.UpDownGroupDimensions.ButtonWidth, Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
                {
                    HeightRequest = 22,
                    Halign = Align.Fill,
                    Hexpand = true,
                };

            _disposables.Add(_threshold2Group);

            var themeProvider = new ThemedCssProvider();
            _disposables.Add(themeProvider);
            // Only the header label is themed through the provider; the entry gets its font size
            // from a style class instead.
            themeProvider.ThemeWidget(_headerLabel);
            _entry.StyleContext.AddClass("velbebex_medium_font_size");

            PackStart(_threshold2Group, true, true, 0);
        }

        private void SetupBindings()
        {
            _disposables.Add(_headerLabel.Localize("Triggers.Threshold2"));

            // Keeps the group's Sensitive equal to IsAvailable, so the buttons and the value label
            // are enabled or disabled together.
            _disposables.Add(_threshold2Group.AttachPropertyUp(_viewModel, () => _threshold2Group.Sensitive, () => _viewModel.IsAvailable));
        }

        private void ThresholdSelectAllEvent_OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button; releases of any other button are ignored.
            if (args.Event.Button == 1)
            {
                _entry.ShowPopup();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _thresholdEventBox.ButtonReleaseEvent -= ThresholdSelectAllEvent_OnButtonReleaseEvent;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
