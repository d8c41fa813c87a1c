/*
 * Builds the baud rate option: a calculator entry bound to the view model's CurrentValue and Range
 * and offered its Presets, wrapped in an event box inside a plus/minus group wired to Previous and
 * Next. The assembled grid is mounted through the base class Add into the option's child
 * container. A button release on the event box opens the calculator popup. The IPopupParent
 * members report this view's edges in root window coordinates. Dispose detaches the release
 * handler, then disposes the owned controls, then the base.
 */
using Velbebex.MVVM.ExceptionManager;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.Services.Localization;
using Velbebex.Services.PopupService;
using System.Linq;
using Gtk;
using Velbebex.Interfaces.IoC;
using Velbebex.Helpers.IoC;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class BaudRateAdvancedOptionView : AdvancedOptionViewBase, IPopupParent
    {
        private readonly BaudRateAdvancedOptionViewModel _viewModel;
        private CalculatorEntry<BaudRateAdvancedOptionViewModel> _calculatorEntry;
        private PlusMinusGroup _upDownGroup;
        private EventBox _eventBox;
        /// <summary>
        /// Owns the calculator entry and plus/minus group so Dispose releases them with this view.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        public BaudRateAdvancedOptionView(BaudRateAdvancedOptionViewModel vm) : base(vm)
        {
            _viewModel = vm;

            // The controls must exist before AttachChildListeners hooks _eventBox.
            this.InitializeComponents();
            this.InitialiseBindings();
            this.AttachChildListeners();
        }

        private void InitializeComponents()
        {
            // Presets are copied into an array once, at construction, so later changes to the view
            // model's sequence do not reach the entry.
            var presets = (this._viewModel.Presets).ToArray();
            this._calculatorEntry = new CalculatorEntry<BaudRateAdvancedOptionViewModel>(this._viewModel, (vm) => vm.CurrentValue,
                                                                                                          (vm) => vm.Range, 
                                                                                                          PositionType.Bottom, 
                                                                                                          3, 
                                                                                                          true, 
                                                                                                          presets, 
                                                                                                          GarraRio.GTK.Controls.CalculatorCommitModel.OnLostFocus);
            this._subscriptions.Add(this._calculatorEntry);

            this._eventBox = new EventBox()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };
            // The entry is wrapped in _eventBox, whose ButtonReleaseEvent is the hook that opens
            // the calculator popup.
            this._eventBox.Add(this._calculatorEntry);

            this._upDownGroup = new PlusMinusGroup(this._eventBox, this._viewModel.Previous, this._viewModel.Next, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.ButtonWidth, GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                HeightRequest = 22,
                Sensitive = true,
                Halign = Align.Fill,
                Hexpand = true
            };
            this._subscriptions.Add(this._upDownGroup);

            this._calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");

            var main = new Grid
            {
                ColumnHomogeneous = true,
                Valign = Align.End,
                MarginTop = 5,
            };

            // The empty box spans three homogeneous columns and the plus/minus group overlaps the
            // first two, so the group takes two thirds of the row width.
            main.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 3, 1);

            main.Attach(this._upDownGroup, 0, 0, 2, 1);

            // Resolves to AdvancedOptionViewBase.Add, so the grid lands in the base's child
            // container.
            this.Add(main);

            this.ShowAll();
        }

        private void InitialiseBindings()
        {
        }

        private void AttachChildListeners()
        {
            this._eventBox.ButtonReleaseEvent += OnButtonReleaseEvent;
        }

        private void UnAttachChildListeners()
        {
            this._eventBox.ButtonReleaseEvent -= OnButtonReleaseEvent;
        }

        private void OnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Any button release on the event box opens the popup, whatever the button or pointer
            // position.
            this._calculatorEntry.ShowPopup();
        }

        #region IPopupParent Members

        public int Left
        {
            get
            {
                int absX = 0, absY = 0;
                // A widget without its own GDK window is allocated relative to its parent's
                // window, so the allocation offset is added before converting to root coordinates;
                // for example, Allocation.X of 10 in a window at root x 200 gives Left 210.
                if (!HasWindow)
                {
                    absX += Allocation.X;
                    absY += Allocation.Y;
                }
                Window.GetRootCoords(absX, absY, out absX, out absY);

                return absX;
            }
        }

        public int Right
        {
            get
            {
                // Derived from Left, so a Left of 210 and an allocated width of 120 give a Right
                // of 330.
                return Left + AllocatedWidth;
            }
        }

        public int Top
        {
            get
            {
                int absX = 0, absY = 0;
                if (!HasWindow)
                {
                    absX += Allocation.X;
                    absY += Allocation.Y;
                }
                // Uses the same conversion as Left, returning the vertical root coordinate
                // instead.
                Window.GetRootCoords(absX, absY, out absX, out absY);

                return absY;
            }
        }

        public int Bottom
        {
            get
            {
                // Top plus the allocated height, so a Top of 50 and a height of 22 give 72.
                return Top + AllocatedHeight;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed before the subscriptions dispose the controls it refers
                // to.
                this.UnAttachChildListeners();

                _subscriptions.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
