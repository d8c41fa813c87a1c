/*
 * Shows the mask Y-axis controls as a two-row grid. The top row holds a label. The second row
 * holds a calculator entry inside plus and minus buttons, with a unit selector beside it. The
 * entry is bound to YAxisValue within YAxisRange, the buttons run YAxisDown and YAxisUp, and all
 * four controls follow IsAvailable for sensitivity. The constructor builds the layout, then
 * attaches bindings, and only then calls Invalidate on the view model. Every binding, child
 * control, CSS provider and the click-handler removal goes into one CompositeDisposable, which is
 * released by Dispose(true).
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using GLib;
using Gtk;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Masks.OptionsPanel.Channel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Masks.OptionsPanel.Channel
{
    public class MaskCreatorYAxisView : Grid
    {
        private readonly MaskCreatorYAxisViewModel viewModel;

        private readonly CompositeDisposable
            disposables = new CompositeDisposable();

        private Label yAxisLabel;
        private CalculatorEntry<MaskCreatorYAxisViewModel> calculatorEntry;
        private EventBox entryEventBox;
        private PlusMinusGroup plusMinusGroup;
        private MultiStateListRow<MaskCreatorYAxisViewModel> unitsRow;

        public MaskCreatorYAxisView(MaskCreatorYAxisViewModel vm)
        {
            viewModel = vm;
            BuildLayout();
            AttachBindings();
            viewModel.Invalidate();
        }

        private void BuildLayout()
        {
            Halign = Align.Fill;
            Hexpand = true;
            ColumnHomogeneous = false;
            yAxisLabel = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15
            };
            calculatorEntry = new CalculatorEntry<MaskCreatorYAxisViewModel>(viewModel, vm => vm.YAxisValue, vm => vm.YAxisRange);
            disposables.Add(calculatorEntry);
            
            // The calculator entry is wrapped in an EventBox so that button-release events over it
            // can be caught, and the EventBox, not the bare entry, is placed in the plus/minus
            // group.
            entryEventBox = new EventBox { calculatorEntry };
            
            plusMinusGroup = new PlusMinusGroup(entryEventBox, viewModel.YAxisDown, viewModel.YAxisUp, UpDownGroupDimensions.ButtonWidth,
                UpDownGroupDimensions.PlusMinusButtonPanelImageSize)
            {
                Halign = Align.Start,
                Hexpand = false,
                HeightRequest = 22,
                WidthRequest = 110,
                MarginTop = 5
            };
            disposables.Add(plusMinusGroup);
            unitsRow = new MultiStateListRow<MaskCreatorYAxisViewModel>(viewModel, i => i.Units, i => i.UnitChoices,
                "Masks.AxisUnits{0}Text", orientation: MultiStateListOrientation.Horizontal, automaticallyFill: true)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                RowHeight = 22,
                MarginTop = 5,
                MarginLeft = 12
            };
            disposables.Add(unitsRow);

            // The label spans columns 0 to 2 on row 0. The stepper takes columns 0 and 1 on row 1,
            // and the unit selector takes column 2 beside it.
            Attach(yAxisLabel, 0, 0, 3, 1);
            Attach(plusMinusGroup, 0, 1, 2, 1);
            Attach(unitsRow, 2, 1, 1, 1);
            ApplyTheme();
        }

        private void ApplyTheme()
        {
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            disposables.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(yAxisLabel);
        }

        private void AttachBindings()
        {
            entryEventBox.ButtonReleaseEvent += OnEntryButtonRelease;
            // The handler removal is registered as a dispose action, so disposing the view also
            // unhooks the release event.
            disposables.AddDisposeAction(DetachEvents);
            disposables.Add(yAxisLabel.Localize("Masks.OptionsPanel.YAxisLabel"));
            // Both the EventBox and the entry inside it get their own IsAvailable binding, so
            // neither stays sensitive on its own.
            disposables.Add(entryEventBox.AttachPropertyUp(viewModel, () => entryEventBox.Sensitive, () => viewModel.IsAvailable));
            disposables.Add(calculatorEntry.AttachPropertyUp(viewModel, () => calculatorEntry.Sensitive, () => viewModel.IsAvailable));
            disposables.Add(plusMinusGroup.AttachPropertyUp(viewModel, () => plusMinusGroup.Sensitive, () => viewModel.IsAvailable));
            disposables.Add(unitsRow.AttachPropertyUp(viewModel, () => unitsRow.Sensitive, () => viewModel.IsAvailable));
        }

        private void OnEntryButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only a release of button 1, the primary mouse button, opens the calculator popup.
            // Other buttons do nothing here.
            if (args.Event.Button == 1)
            {
                calculatorEntry.ShowPopup();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the shared collection releases the child controls, the bindings and
                // the CSS provider, and also runs DetachEvents.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        private void DetachEvents()
        {
            entryEventBox.ButtonReleaseEvent -= OnEntryButtonRelease;
        }
    }
}
