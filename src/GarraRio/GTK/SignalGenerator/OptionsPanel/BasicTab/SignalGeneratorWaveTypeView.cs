/*
 * Builds a signal generator panel with a localized header, a box showing the current wave type's
 * image and title, and two buttons beneath it. The first button opens a popover anchored to it,
 * which lists every entry of vm.AvailableWaveTypes in a four-column grid and is rebuilt each time
 * it opens. The second button is bound to vm.ShowAwgCommand and is visible only while
 * vm.AwgAvailable is true. A change of vm.CurrentWaveType rebuilds the current-wave box and closes
 * the popover. Widgets, bindings and handlers are collected in one CompositeDisposable, which is
 * released in Dispose.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Controls.Items;
using Velbebex.Common.DalDefinitions;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.BasicTab
{
    public class SignalGeneratorWaveTypeView: Grid
    {
        private const string signalType = "SigGen.SignalType";
        private const string changeType = "SigGen.ChangeType";
        private const string customType = "SigGen.CustomType";

        private readonly SignalGeneratorWaveTypeViewModel vm;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        /// <summary>
        /// Holds every widget, binding and handler removal made by this view, so one Dispose call
        /// releases them all.
        /// </summary>
        private readonly CompositeDisposable dispose = new CompositeDisposable();
        private readonly ThemedCssProvider cssProvider;       
        private FixedButton switchBtn;
        private VBox currentWaveBox;
        private VBox waveControlsBox;
        private ThemedPopover popover;
        private Grid popoverGrid;

        public SignalGeneratorWaveTypeView(SignalGeneratorWaveTypeViewModel vm) 
        {             
            this.vm = vm;
            cssProvider = new ThemedCssProvider();
            dispose.Add(cssProvider);
            Setup();
            // Runs only after Setup, once every binding on the view model has been attached.
            vm.Invalidate();
        }

        private void Setup() 
        {
            Hexpand = true;
            Halign = Align.Fill;
            var lblType = new Label() { Halign = Align.Start, Hexpand = true, Valign = Align.End, HeightRequest = 15 };
            dispose.Add(lblType.Localize(signalType));
            cssProvider.ThemeWidget(lblType);
            dispose.Add(cssProvider);            
            var widgetSigGenContent = SetupContent();
            widgetSigGenContent.MarginTop = 5;
            Attach(lblType, 0, 0, 1, 1); 
            Attach(widgetSigGenContent, 0, 1, 1, 1);
            // Must run after SetupContent, because the popover is anchored to switchBtn, which
            // SetupWaveControls creates.
            SetupPopOver();
        }

        private Widget SetupContent() 
        {
            currentWaveBox = new VBox();
            // Each change of vm.CurrentWaveType goes to WaveTypeChanged, which rebuilds
            // currentWaveBox and hides the popover.
            dispose.Add(this.AttachMethodUp(vm, () => vm.CurrentWaveType, WaveTypeChanged));
            var currWaveBoxWrapper = new FixedBox(true, false) { WidthRequest = 60, MarginRight = 5 };
            dispose.Add(currWaveBoxWrapper);            
            currWaveBoxWrapper.Add(currentWaveBox);
            waveControlsBox = new VBox { Halign = Align.Fill, MarginRight = 2, Hexpand = true };
            SetupCurrentWavePanel();
            SetupWaveControls();
            var grid = new Grid();
            grid.Attach(currWaveBoxWrapper, 0, 0, 1, 1);
            grid.Attach(waveControlsBox, 1, 0, 2, 1);
            return grid;
        }

        private void SetupCurrentWavePanel() 
        {
            // Removes and disposes the image and label from an earlier wave type, so the box holds
            // only the current pair after each rebuild.
            foreach (var widget in currentWaveBox.Children)
            {
                currentWaveBox.Remove(widget);
                widget.Dispose();
            }
            // The image is requested at 54 by 34, and the wrapper around currentWaveBox requests a
            // width of 60.
            var currentWaveImage = new ThemedImage(vm.ImageResourceId, 54, 34);
            dispose.Add(currentWaveImage);
            var currentWaveTypeLabel = new Label()
            {
                Halign = Align.Center,
                Hexpand = false,
                Valign = Align.End,
                Vexpand = false,
                Wrap = true,
                LineWrap = true,
                Justify = Justification.Center
            };
            dispose.Add(currentWaveTypeLabel.Localize(vm.TitleResourceId));
            cssProvider.ThemeWidget(currentWaveTypeLabel);
            // A second themed class gives the title the small font size, since wrapping the title
            // keeps it within the narrow box.
            cssProvider.ThemeWidget(currentWaveTypeLabel, "velbebex_small_font_size", false);
            currentWaveBox.PackStart(currentWaveImage, false, false, 0);
            currentWaveBox.PackStart(currentWaveTypeLabel, false, false, 0);
            currentWaveBox.ShowAll();
        }

        private void SetupWaveControls() 
        {
            // Sensitivity follows ChangeTypeEnabled through the binding below.
            switchBtn = new FixedButton("", false, true)
            {
                Hexpand = true,
                Halign = Align.Fill,
                HeightRequest = 22,
                Sensitive = vm.ChangeTypeEnabled
            };
            dispose.Add(switchBtn);
            dispose.Add(switchBtn.AttachPropertyUp(vm, () => switchBtn.Sensitive, () => vm.ChangeTypeEnabled));
            switchBtn.ButtonReleaseEvent += SwitchBtn_ButtonReleaseEvent;
            // Unhooks the release handler when the view is disposed, matching the subscription on
            // the line above.
            dispose.Add(Disposable.Create(() => switchBtn.ButtonReleaseEvent -= SwitchBtn_ButtonReleaseEvent));
            dispose.Add(switchBtn.Localize(changeType));
            var customBtn = new FixedButton("", false, true)
            {
                Hexpand = true,
                Halign = Align.Fill,
                MarginTop = 5,
                HeightRequest = 22,
            };
            dispose.Add(customBtn);
            dispose.Add(customBtn.AttachObserver(vm.ShowAwgCommand));
            dispose.Add(customBtn.Localize(customType));
            // Visibility follows vm.AwgAvailable, so the custom button shows or hides whenever the
            // view model changes that value.
            dispose.Add(vm.AttachMethodUp(() => vm.AwgAvailable, (visible) => customBtn.Visible = visible));
            waveControlsBox.PackStart(switchBtn, false, false, 0);
            waveControlsBox.PackStart(customBtn, false, false, 0);
        }

        private Widget GetWaveTypesGrid() 
        {
            var grid = new Grid()
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                Vexpand = false,
                ColumnHomogeneous = true,
                RowHomogeneous = true,
                MarginTop = 9,
                MarginBottom = 10,
                MarginLeft = 10,
                MarginRight = 10
            };
            // Places choices in row-major order across four columns. For example, idx 5 goes to
            // column 5 % 4 = 1 on row 5 / 4 = 1.
            int idx = 0;
            foreach (var waveTypeChoice in vm.AvailableWaveTypes) 
            {
                var wgt = GetWaveChoice(waveTypeChoice);
                grid.Attach(wgt, idx % 4, idx / 4, 1, 1);
                idx++;
            }
            return grid;
        }

        private Widget GetWaveChoice(SignalGeneratorWaveTypeChoiceViewModel choice) 
        {
            // The as-cast yields null when the located view is not a Widget. In that case the size
            // falls back to 64 by 64 below.
            var view = viewLocator.CreateView<SignalGeneratorWaveTypeChoiceViewModel>(choice) as Widget;
            dispose.Add(view);
            var wrapper = new FixedBox(true, true);
            wrapper.Add(view);
            wrapper.WidthRequest = view?.WidthRequest ?? 64;
            wrapper.HeightRequest = view?.HeightRequest ?? 64;
            dispose.Add(wrapper);
            return wrapper;
        }

        private void SetupPopOver() 
        {
            popoverGrid = new Grid() 
            {
                ColumnHomogeneous = true,
                RowHomogeneous = true
            };
            popover = new ThemedPopover(switchBtn) 
            {
                Position = PositionType.Bottom,
                Child = popoverGrid
            };
            dispose.Add(popover);
        }

       private void ShowPopOver() 
        {
            // Drops the grid from the previous opening, so the popover reflects
            // vm.AvailableWaveTypes as it is now.
            foreach(var subWidget in popoverGrid.Children) 
            {
                popoverGrid.Remove(subWidget);
                subWidget?.Dispose();
            }
            var wavesGrid = GetWaveTypesGrid();
            popoverGrid.Attach(wavesGrid, 0, 0, 1, 1);
            popover.ShowAll();
        }

        private void HidePopover() 
        {
            popover.Hide();
        }

        /// <summary>
        /// Hides the popover before releasing the collected widgets, including the popover itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                HidePopover();          
                dispose.Dispose();                
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ignores the new value, because the rebuild reads vm.ImageResourceId and
        /// vm.TitleResourceId directly.
        /// </summary>
        private void WaveTypeChanged(WaveType _) 
        {
            ResetUIToSelection();
        }

        private void ResetUIToSelection() 
        {
            SetupCurrentWavePanel();
            HidePopover();
        }

        /// <summary>
        /// Any button release on switchBtn opens the popover. Picking a wave type closes it again
        /// through the CurrentWaveType binding.
        /// </summary>
        private void SwitchBtn_ButtonReleaseEvent(object o, ButtonReleaseEventArgs args) 
        {
            ShowPopOver();
        }
    }
}
