using System.Reactive.Disposables;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Value editor for an integer option. The calculator entry opens on a left-button release, and
    /// plus/minus buttons step to the previous or next value.
    /// </summary>
    public class IntegerAdvancedOptionView : AdvancedOptionViewBase
    {
        private readonly CompositeDisposable subscriptionDisposer = new CompositeDisposable();
        private readonly IntegerAdvancedOptionViewModel viewModel;
        private CalculatorEntry<IntegerAdvancedOptionViewModel> calculatorEntry;
        private PlusMinusGroup leftPlusMinusGroup;

        public IntegerAdvancedOptionView(IntegerAdvancedOptionViewModel vm) : base(vm)
        {
            this.viewModel = vm;

            DefineChildWidgets();
            AddEvents();

            // Runs last, once the child widgets exist, so anything it triggers finds the entry and
            // buttons already built.
            this.viewModel.Invalidate();
        }

        #region Initialisation

        /// <summary>
        /// Create all the child widgets.
        /// </summary>
        private void DefineChildWidgets()
        {
            this.calculatorEntry = new CalculatorEntry<IntegerAdvancedOptionViewModel>(this.viewModel,
                                                                                       vm => vm.CurrentValue,
                                                                                       vm => vm.Range,
                                                                                       Gtk.PositionType.Bottom, 3);
            this.subscriptionDisposer.Add(this.calculatorEntry);

            //  Create the control allowing the user to change the value.
            var calculatorEntryBox = new Gtk.EventBox
            {
                Halign = Gtk.Align.Fill,
                Hexpand = true,
                Valign = Gtk.Align.Fill,
                Vexpand = true
            };
            calculatorEntryBox.Add(this.calculatorEntry);

            //  Add a MouseDown event handler to the box containing the control that reveals the calculator.
            calculatorEntryBox.ButtonReleaseEvent += OnCalculatorButtonReleasedEvent;
            // The event box is a local variable with no field. Registering the unsubscription in
            // the disposer is the only way the handler is removed when the view is disposed.
            this.subscriptionDisposer.Add(Disposable.Create(() => calculatorEntryBox.ButtonReleaseEvent -= OnCalculatorButtonReleasedEvent));

            //  The the "Plus/Minus Group" to manage selecting values to the right of the current one.
            this.leftPlusMinusGroup = new PlusMinusGroup(calculatorEntryBox,
                                                         this.viewModel.PreviousValue,
                                                         this.viewModel.NextValue,
                                                         UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Sensitive = true,
                Halign = Gtk.Align.Fill,
                Hexpand = true
            };
            this.subscriptionDisposer.Add(this.leftPlusMinusGroup);

            // **************************************************************************************************************

            this.calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            //  Grid containing the child widgets at the top.
            var valueEditGrid = new Gtk.Grid
            {
                ColumnHomogeneous = true,
                MarginTop = 5
            };

            //  Add space at the end position of the top grid.
            valueEditGrid.Attach(child: new Gtk.Box(Gtk.Orientation.Horizontal, 0), left: 0, top: 0, width: 3, height: 1);
            //  Add the plus/minus group to the right of that space at the end position of the top grid.
            valueEditGrid.Attach(child: this.leftPlusMinusGroup, left: 0, top: 0, width: 2, height: 1);

            Add(valueEditGrid);
            ShowAll();
        }

        #endregion

        #region Events

        /// <summary>
        /// Set the required event handlers
        /// </summary>
        private void AddEvents()
        {
        }

        /// <summary>
        /// Event handler for the mouse being release over the <see cref="AdvancedOptionViewModelBase"/> 
        /// value control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCalculatorButtonReleasedEvent(object sender, Gtk.ButtonReleaseEventArgs args)
        {
            //  If the user releases the left mouse button.
            if (args.Event.Button == 1)
            {
                // Only button 1 (normally the left button) opens the calculator. Releasing other
                // buttons is ignored.
                this.calculatorEntry.ShowPopup();
            }
        }

        #endregion
        #region Disposables

        /// <summary>
        /// The disposer also removes the event box handler registered during construction.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.subscriptionDisposer.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
