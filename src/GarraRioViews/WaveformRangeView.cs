/*
 * Edits the overlay's lower and upper limits side by side. Each side has a label, a calculator
 * entry inside an event box so that a left-click release opens the entry's popup, and a plus/minus
 * group that steps the limit through the view model's previous and next commands. The upper side
 * also carries a context help button. Both entries share one number format and the same Range
 * property, and the box's sensitivity and visibility follow IsAvailable and IsVisible. Every
 * widget, handler, binding and theme provider is collected in one CompositeDisposable released on
 * dispose.
 */
using Gtk;
using Velbebex.ViewModels.WaveformOverlay;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using System;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;
using System.Linq.Expressions;

namespace GarraRioViews
{
    internal sealed class WaveformRangeView : Box
    {
        private readonly WaveformOverlayRangeViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private CalculatorEntry<WaveformOverlayRangeViewModel> lowerLimitEntry;
        private EventBox lowerLimitEventBox;
        private PlusMinusGroup lowerLimitButtons;
        private Label lowerLimitLabel;
        private CalculatorEntry<WaveformOverlayRangeViewModel> upperLimitEntry;
        private PlusMinusGroup upperLimitButtons;
        private Label upperLimitLabel;
        private ContextHelpButton helpButton;
        private EventBox upperLimitEventBox;
        private Box lowerLimitBox;
        private Box upperLimitBox;
        private Box rangeBox;

        /// <summary>
        /// Layout must come first because binding and theming use the labels it creates; Invalidate
        /// runs last so any notifications it raises reach the bindings.
        /// </summary>
        public WaveformRangeView(WaveformOverlayRangeViewModel viewModel) : base(Orientation.Vertical, 0)
        {
            this.viewModel = viewModel;
            BuildLayout();
            BindViewModel();
            ApplyTheme();
            ((ViewModelBase)this.viewModel).Invalidate();
        }

        private void BuildLayout()
        {
            // Both entries use these formats: 6 significant figures and 0 SI decimal places, each
            // supplied through a function returning a constant.
            INumberFormatSignificantFigures significantFigures = NumberFormatSignificantFigures.CreateSignificantFigures(() => 6, "");
            INumberFormatSiDecimalPlaces siDecimalPlaces = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, "");
            lowerLimitLabel = new Label
            {
                Halign = Align.Start
            };
            disposables.Add(lowerLimitLabel);
            // The entry works on LowerLimit, is also given the Range selector, and uses commit
            // mode Immediate and popup position Bottom.
            lowerLimitEntry = new CalculatorEntry<WaveformOverlayRangeViewModel>(viewModel, getLowerLimit(), getRange(), siDecimalPlaces, significantFigures, PositionType.Bottom, false, null, false, CalculatorCommitModel.Immediate);
            disposables.Add(lowerLimitEntry);
            // Wrapping the entry in an EventBox gives it a widget that receives button events,
            // which the release handler below relies on.
            lowerLimitEventBox = new EventBox
            {
                Child = lowerLimitEntry,
                HeightRequest = 22
            };
            disposables.Add(lowerLimitEventBox);
            ((Widget)lowerLimitEventBox).ButtonReleaseEvent += new ButtonReleaseEventHandler(this.OnLowerLimitReleased);
            // The matching unsubscription is queued with the disposables, so the handler is
            // removed when the view is disposed.
            disposables.Add(Disposable.Create(() => ((Widget)lowerLimitEventBox).ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.OnLowerLimitReleased)));
            // The group is built around the event box and steps the lower limit with
            // PreviousLowerLimit and NextLowerLimit. Valign End with Vexpand keeps it at the
            // bottom of its column.
            lowerLimitButtons = new PlusMinusGroup(lowerLimitEventBox, viewModel.PreviousLowerLimit, viewModel.NextLowerLimit, 20, 11, false, true)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 22,
                Vexpand = true, MarginTop = 5
            };
            disposables.Add(lowerLimitButtons);
            lowerLimitBox = new Box(Orientation.Vertical, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            disposables.Add(lowerLimitBox);
            lowerLimitBox.PackStart(lowerLimitLabel, false, false, 0u);
            // PackEnd places the buttons at the bottom of lowerLimitBox, with the label at the
            // top.
            lowerLimitBox.PackEnd(lowerLimitButtons, false, false, 0u);
            upperLimitLabel = new Label
            {
                Halign = Align.Start
            };
            disposables.Add(upperLimitLabel);
            helpButton = new ContextHelpButton("ContextHelp.OverlayRange", "IconsImages.General_InfoButton_alpha_40x40", "")
            {
                MarginStart = 8
            };
            disposables.Add(helpButton);
            // The upper label and help button sit side by side in one grid row, with an 8-pixel
            // start margin before the button.
            Grid grid = new Grid();
            grid.Attach(upperLimitLabel, 0, 0, 1, 1);
            grid.Attach(helpButton, 1, 0, 1, 1);
            upperLimitEntry = new CalculatorEntry<WaveformOverlayRangeViewModel>(viewModel, getUpperLimit(), getRange(), siDecimalPlaces, significantFigures, PositionType.Bottom, false, null, false, CalculatorCommitModel.Immediate);
            disposables.Add(upperLimitEntry);
            upperLimitEventBox = new EventBox
            {
                Child = upperLimitEntry,
                HeightRequest = 22
            };
            disposables.Add(upperLimitEventBox);
            // Gives the upper entry the same left-click popup behaviour as the lower one, with its
            // own disposable unsubscription.
            upperLimitEventBox.ButtonReleaseEvent += new ButtonReleaseEventHandler(this.OnUpperLimitReleased);
            disposables.Add(Disposable.Create(() => upperLimitEventBox.ButtonReleaseEvent -= new ButtonReleaseEventHandler(this.OnUpperLimitReleased)));
            upperLimitButtons = new PlusMinusGroup(upperLimitEventBox, viewModel.PreviousUpperLimit, viewModel.NextUpperLimit, 20, 11, false, true)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true,
                HeightRequest = 22,
                MarginTop = 5
            };
            disposables.Add(upperLimitButtons);
            upperLimitBox = new Box(Orientation.Vertical, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            disposables.Add(upperLimitBox);
            upperLimitBox.PackStart(grid, false, false, 0u);
            // Unlike the lower side, both parts are packed from the start, so the buttons follow
            // directly under the label row.
            upperLimitBox.PackStart(upperLimitButtons, false, false, 0u);
            // Both halves are packed to expand and fill, so this 16-pixel-spaced row splits extra
            // width between them.
            rangeBox = new Box(Orientation.Horizontal, 16)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true,
                MarginTop = 10
            };
            disposables.Add(rangeBox);
            rangeBox.PackStart(lowerLimitBox, true, true, 0u);
            rangeBox.PackStart(upperLimitBox, true, true, 0u);
            PackStart(rangeBox, true, true, 0u);

            // These local functions return expression trees that select the view-model properties
            // for the two entries.
            Expression<Func<WaveformOverlayRangeViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>> getLowerLimit()
            {
                return vm => vm.LowerLimit;
            }
            Expression<Func<WaveformOverlayRangeViewModel, Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>>> getRange()
            {
                return vm => vm.Range;
            }
            Expression<Func<WaveformOverlayRangeViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>> getUpperLimit()
            {
                return vm => vm.UpperLimit;
            }
        }

        private void ApplyTheme()
        {
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            themedCssProvider.ThemeWidget(lowerLimitLabel);
            themedCssProvider.ThemeWidget(upperLimitLabel);
            // One provider themes both labels and is owned by the disposables.
            disposables.Add(themedCssProvider);
        }

        private void BindViewModel()
        {
            disposables.Add(lowerLimitLabel.Localize("WaveformOverlay.LowerLimit", false));
            disposables.Add(upperLimitLabel.Localize("WaveformOverlay.UpperLimit", false));
            // IsAvailable drives the sensitivity and IsVisible the visibility of the whole view,
            // through SetSensitive and SetVisible.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsAvailable, new Action<bool>(SetSensitive)));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsVisible, new Action<bool>(SetVisible)));
        }

        private void OnLowerLimitReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 1, usually the left button, opens the popup; other buttons are ignored.
            if (args.Event.Button != 1u) { return; }

            lowerLimitEntry.ShowPopup();
        }

        private void OnUpperLimitReleased(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1u) { return; }

            upperLimitEntry.ShowPopup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed children are released only on an explicit dispose; base disposal runs in
                // both cases.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetSensitive(bool sensitive)
        {
            base.Sensitive = sensitive;
        }

        private void SetVisible(bool visible)
        {
            base.Visible = visible;
        }
    }
}
