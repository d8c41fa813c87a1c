using System.Linq;
using System.Reactive.Disposables;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Value editor for an integer option with presets. The calculator entry gets the preset list,
    /// and plus/minus buttons step through Previous and Next.
    /// </summary>
    public class IntPresetsAdvancedOptionView : AdvancedOptionViewBase
    {
        private readonly CompositeDisposable subscriptionDisposer = new CompositeDisposable();
        private readonly IntPresetsAdvancedOptionViewModel viewModel;

        #region Child Widgets

        private CalculatorEntry<IntPresetsAdvancedOptionViewModel> calculatorEntry;
        private PlusMinusGroup leftPlusMinusGroup;
        private Gtk.EventBox calculatorEntryBox;

        #endregion

        public IntPresetsAdvancedOptionView(IntPresetsAdvancedOptionViewModel vm) : base(vm)
        {
            this.viewModel = vm;

            DefineChildWidgets();
            AddBindings();
            AddEvents();
        }

        #region Initialisation

        /// <summary>
        /// Create all the child widgets.
        /// </summary>
        private void DefineChildWidgets()
        {
            // The presets are copied into an array once, here. Presets added to the view model
            // afterwards are not passed to the entry.
            var disposables = this.viewModel.Presets.ToArray<Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemViewModel>();
            // Unlike the float view, this passes 0 and a constant true instead of 3 and the view
            // model's HasChoices flag.
            this.calculatorEntry = new CalculatorEntry<IntPresetsAdvancedOptionViewModel>(this.viewModel,
                                                                                          vm => vm.CurrentValue,
                                                                                          vm => vm.Range,
                                                                                          Gtk.PositionType.Bottom, 0, true, disposables);

            // The entry is owned by subscriptionDisposer and is released when the view is
            // disposed.
            this.subscriptionDisposer.Add(this.calculatorEntry);

            //  Create the control allowing the user to change the value.
            this.calculatorEntryBox = new Gtk.EventBox
            {
                Halign = Gtk.Align.Fill,
                Hexpand = true,
                Valign = Gtk.Align.Fill,
                Vexpand = true
            };
            this.calculatorEntryBox.Add(this.calculatorEntry);


            //  The the "Plus/Minus Group" to manage selecting values to the right of the current one.
            this.leftPlusMinusGroup = new PlusMinusGroup(this.calculatorEntryBox,
                                                         this.viewModel.Previous,
                                                         this.viewModel.Next,
                                                         UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Sensitive = true,
                Halign = Gtk.Align.Fill,
                Hexpand = true
            };
            // The plus/minus group is owned by subscriptionDisposer and is released when the view
            // is disposed.
            this.subscriptionDisposer.Add(this.leftPlusMinusGroup);

            // **************************************************************************************************************

            this.calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            //  Grid containing the child widgets at the top.
            var valueEditGrid = new Gtk.Grid
            {
                ColumnHomogeneous = true,
                Valign = Gtk.Align.End,
                MarginTop = 5
            };

            //  Add space at the end position of the top grid.
            valueEditGrid.Attach(child: new Gtk.Box(Gtk.Orientation.Horizontal, 0), left: 0, top: 0, width: 3, height: 1);
            //  Add the plus/minus group to the right of that space at the end position of the top grid.
            valueEditGrid.Attach(child: this.leftPlusMinusGroup, left: 0, top: 0, width: 2, height: 1);

            Add(valueEditGrid);
            ShowAll();
        }

        /// <summary>
        /// Create the "strong" bindings that rely on internal domain components.
        /// </summary>
        private void AddBindings()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Set the required event handlers
        /// </summary>
        private void AddEvents()
        {
            this.calculatorEntryBox.ButtonReleaseEvent += OnCalculatorButtonReleasedEvent;
        }

        /// <summary>
        /// Remove any event handlers.
        /// </summary>
        private void RemoveEvents()
        {
            this.calculatorEntryBox.ButtonReleaseEvent -= OnCalculatorButtonReleasedEvent;
        }

        /// <summary>
        /// Event handler for the mouse being release over the <see cref="AdvancedOptionViewModelBase"/> 
        /// value control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCalculatorButtonReleasedEvent(object sender, Gtk.ButtonReleaseEventArgs args)
        {
            this.calculatorEntry.ShowPopup();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Current horizontal offset relative to the root window.
        /// </summary>
        public int Left
        {
            // Without its own window, Allocation is relative to the parent's window, so it is
            // added before converting to root coordinates.
            get
            {
                int x = 0;

                int y = 0;

                //  If the widget is only "pretending" to exist then get the X and Y offsets from the allocation property.
                if (!HasWindow)
                {
                    x += Allocation.X;
                    y += Allocation.Y;
                }

                //  Retrieve the root coordinates.
                Window.GetRootCoords(x, y, out x, out y);

                // Only x is returned; the converted y is not used here.
                return x;
            }
        }

        /// <summary>
        /// Current width total offset relative to the root window.
        /// </summary>
        public int Right => Left + this.AllocatedWidth;

        /// <summary>
        /// Current vertical offset relative to the root window.
        /// </summary>
        public int Top
        {
            get
            {
                int x = 0;

                int y = 0;

                //  If the widget is only "pretending" to exist then get the X and Y offsets from the allocation property.
                if (!HasWindow)
                {
                    x += Allocation.X;
                    y += Allocation.Y;
                }

                //  Retrieve the root coordinates.
                Window.GetRootCoords(x, y, out x, out y);

                // Same conversion as Left, returning only the converted y.
                return y;
            }
        }

        /// <summary>
        /// Current height total offset relative to the root window.
        /// </summary>
        public int Bottom => Top + this.AllocatedHeight;

        #endregion

        #region Disposables

        /// <summary>
        /// Handlers are detached first so no release event reaches a disposed entry.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveEvents();

                this.subscriptionDisposer.Dispose();

            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
