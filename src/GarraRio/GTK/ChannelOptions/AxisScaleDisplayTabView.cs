/*
 * Builds a two-row options panel for an axis scale and an axis offset. Each row is a label above a
 * PlusMinusGroup, and the group's centre is an EventBox wrapping a CalculatorEntry bound to a
 * value and its range on the view model. The constructor first lays the widgets out, then binds
 * their Sensitive state and the label text to the view model, themes the labels, and hooks
 * left-click releases on the event boxes to open the entry popups. It calls vm.Invalidate last.
 * Every entry, group, theme provider and binding is gathered in one CompositeDisposable, which
 * Dispose releases after unhooking the click handlers.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK.Binding;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Support.Localisation;

namespace GarraRio.GTK.ChannelOptions
{
    public class AxisScaleDisplayTabView : Grid
    {
        /// <summary>
        /// Holds every disposable the view creates: both entries, both groups, the theme provider
        /// and each binding subscription. It is disposed once, in Dispose(true).
        /// </summary>
        private readonly CompositeDisposable d = new CompositeDisposable();
        private readonly AxisScaleDisplayTabViewModel vm;
        private Label scaleValueLabel;
        private CalculatorEntry<AxisScaleDisplayTabViewModel> scaleValueEntry;
        private PlusMinusGroup scaleHBox;
        private EventBox scaleHBoxEventBox;
        private Label offsetValueLabel;
        private CalculatorEntry<AxisScaleDisplayTabViewModel> offsetValueEntry;
        private PlusMinusGroup offsetHBox;
        private EventBox offsetHBoxEventBox;

        /// <summary>
        /// InitLayout must run first because the later steps dereference the fields it assigns;
        /// calling them earlier would throw NullReferenceException. Invalidate runs last, so the
        /// bindings made in InitBindings already exist when it runs.
        /// </summary>
        public AxisScaleDisplayTabView(AxisScaleDisplayTabViewModel vm)
        {
            this.vm = vm;

            InitLayout();
            InitBindings();
            InitTheme();
            AddRangeSelectorHandlers();

            vm.Invalidate();
        }

        private void InitLayout()
        {
            // Scale fields
            Grid verticalScaleGrid = new Grid
            {
                Halign = Align.Fill
            };
            
            
            scaleValueLabel = new Label("VerticalScaleLabel")
            {
                Halign = Align.Start,
                HeightRequest = 15,
            };
            verticalScaleGrid.Attach(scaleValueLabel, 0, 0, 1, 1);
            
            // The two lambdas select the scale value and its range on the view model. The entry is
            // added to d right after creation, so its lifetime ends with the view's.
            scaleValueEntry = new CalculatorEntry<AxisScaleDisplayTabViewModel>(vm,
                ((vm) => vm.Scale), ((vm) => vm.ScaleRange),
                Gtk.PositionType.Bottom, 3)
            {
                WidthChars = 10,
                Prefix = "x ",
            };
            d.Add(scaleValueEntry);
            
            // The entry sits inside an EventBox so button releases over it can be caught;
            // AddRangeSelectorHandlers hooks this box, not the entry itself.
            scaleHBoxEventBox = new EventBox();
            scaleHBoxEventBox.Add(scaleValueEntry);
            
            // ScalePrevious and ScaleNext are passed as the group's two step actions, and the
            // group gets the event box, not the bare entry, as its centre widget.
            scaleHBox = new PlusMinusGroup(scaleHBoxEventBox, vm.ScalePrevious, vm.ScaleNext,
                UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                Accessible =
                {
                    Name = "ScaleHBox"
                },
                Halign = Align.Fill,
                Hexpand = true,
                HeightRequest = 22,
                MarginTop = 5
            };
            // Both groups use the same accessible button names, so only the group names ScaleHBox
            // and OffsetHBox tell the two pairs apart.
            scaleHBox.DownButton.Accessible.Name = "PreviousRangeButton";
            scaleHBox.UpButton.Accessible.Name = "NextRangeButton";
            d.Add(scaleHBox);
            
            verticalScaleGrid.Attach(scaleHBox, 0, 1, 1, 1);
            
            // Offset fields
            Grid offsetGrid = new Grid
            {
                Halign = Align.Fill,
                MarginTop = 15,
            };
            
            offsetValueLabel = new Label("VerticalOffsetLabel")
            {
                Halign = Align.Start,
                HeightRequest = 15,
            };
            offsetGrid.Attach(offsetValueLabel, 0, 0, 1, 1);
            
            offsetValueEntry = new CalculatorEntry<AxisScaleDisplayTabViewModel>(vm,
                ((vm) => vm.Offset), ((vm) => vm.OffsetRange),
                Gtk.PositionType.Bottom, 3);
            d.Add(offsetValueEntry);
            
            offsetHBoxEventBox = new EventBox();
            offsetHBoxEventBox.Add(offsetValueEntry);
            
            offsetHBox = new PlusMinusGroup(offsetHBoxEventBox, vm.OffsetPrevious, vm.OffsetNext,
                UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
            {
                Accessible =
                {
                    Name = "OffsetHBox"
                },
                Halign = Align.Fill,
                Hexpand = true,
                HeightRequest = 22,
                MarginTop = 5
            };
            offsetHBox.DownButton.Accessible.Name = "PreviousRangeButton";
            offsetHBox.UpButton.Accessible.Name = "NextRangeButton";
            d.Add(offsetHBox);
            
            offsetGrid.Attach(offsetHBox, 0, 1, 1, 1);
            
            // The scale block goes in row 0 and the offset block in row 1, with offsetGrid's
            // MarginTop of 15 spacing them.
            Attach(verticalScaleGrid, 0, 0, 1, 1);
            Attach(offsetGrid, 0, 1, 1, 1);
        }

        private void InitTheme()
        {
            var themed = new ThemedCssProvider();
            d.Add(themed);

            themed.ThemeWidget(scaleValueLabel);
            themed.ThemeWidget(offsetValueLabel);
        }

        /// <summary>
        /// Pushes the current IsAvailable into all six widgets once, so they start in the right
        /// state before the property bindings below are attached.
        /// </summary>
        private void UpdateAvailabilityStatus()
        {
            scaleValueEntry.Sensitive = vm.IsAvailable;
            offsetValueEntry.Sensitive = vm.IsAvailable;
            scaleHBoxEventBox.Sensitive = vm.IsAvailable;
            offsetHBoxEventBox.Sensitive = vm.IsAvailable;
            offsetHBox.Sensitive = vm.IsAvailable;
            scaleHBox.Sensitive = vm.IsAvailable;
        }

        private void InitBindings()
        {
            UpdateAvailabilityStatus();

            d.Add(scaleValueLabel.Localize("Channel.AxisScale"));
            d.Add(scaleHBoxEventBox.AttachProperty(vm, () => scaleHBoxEventBox.Sensitive, () => vm.IsAvailable));
            d.Add(scaleValueEntry.AttachProperty(vm, () => scaleValueEntry.Sensitive, () => vm.IsAvailable));
            d.Add(scaleHBox.AttachProperty(vm, () => scaleHBox.Sensitive, () => vm.IsAvailable));

            d.Add(offsetValueLabel.Localize("Channel.AxisOffset", true));
            d.Add(offsetHBoxEventBox.AttachProperty(vm, () => offsetHBoxEventBox.Sensitive, () => vm.IsAvailable));
            d.Add(offsetValueEntry.AttachProperty(vm, () => offsetValueEntry.Sensitive, () => vm.IsAvailable));
            d.Add(offsetHBox.AttachProperty(vm, () => offsetHBox.Sensitive, () => vm.IsAvailable));
        }

        private void AddRangeSelectorHandlers()
        {
            scaleHBoxEventBox.ButtonReleaseEvent += ShowScaleCalculatorPopup;
            offsetHBoxEventBox.ButtonReleaseEvent += ShowOffsetCalculatorPopup;
        }

        private void RemoveRangeSelectorHandlers()
        {
            scaleHBoxEventBox.ButtonReleaseEvent -= ShowScaleCalculatorPopup;
            offsetHBoxEventBox.ButtonReleaseEvent -= ShowOffsetCalculatorPopup;
        }

        /// <summary>
        /// Only button 1, the primary mouse button, opens the popup; releases of other buttons over
        /// the entry are ignored.
        /// </summary>
        private void ShowScaleCalculatorPopup(object o, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button == 1)
            {
                scaleValueEntry.ShowPopup();
            }
        }

        private void ShowOffsetCalculatorPopup(object o, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button == 1)
            {
                offsetValueEntry.ShowPopup();
            }
        }

        /// <summary>
        /// The handlers are removed first so that no click can call ShowPopup on an entry that
        /// d.Dispose has already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveRangeSelectorHandlers();
                d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
