/*
 * Builds and runs a GTK dialog for editing a generated waveform. Its toolbar has six wave-type
 * buttons, labelled spin buttons for cycle count and minimum and maximum voltage, and a PlotArea
 * duty-cycle control. Clicks and value changes are pushed into the parameters object that
 * ToolbarServices returns. UpdateControls pulls ranges and values back from that object into the
 * widgets. While it writes each control, it detaches that control's handler so the change does not
 * echo back. Showing, closing, OK and Cancel each notify ToolbarServices. OK and Cancel also
 * destroy the dialog.
 */
namespace Velbebex
{
    internal partial class WaveformToolbarDialog : Gtk.Dialog, IToolbarView, IToolbarGui
    {
        /// <summary>
        /// The new toolbar wraps buttonBox and is packed into the dialog's VBox with flags and
        /// padding from Constants. Widgets then appear in the order they are added to buttonBox.
        /// </summary>
        private void BuildToolbar(System.Resources.ResourceManager resources)
        {

            Gtk.Toolbar toolbar15 = new Gtk.Toolbar();
            ((Gtk.Container)toolbar15).Add((Gtk.Widget)buttonBox);
            ((Gtk.Box)base.VBox).PackStart((Gtk.Widget)toolbar15, Constants.cbx(2) != 0, Constants.cbx(2) != 0, (uint)Constants.cbx(2));

            //   Add widgets
            Gtk.ToolButton waveButton1 = CreateToolButton(resources, Resources2.ccf("", 58440));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton1);
            // Every wave button is wired the same way. Its click calls SetWaveType with one fixed
            // AWGWaveType value.
            waveButton1.Clicked += new System.EventHandler(OnWaveTypeButton1Clicked);

            Gtk.ToolButton waveButton2 = CreateToolButton(resources, Resources2.ccf("", 57903));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton2);
            waveButton2.Clicked += new System.EventHandler(OnWaveTypeButton2Clicked);

            Gtk.ToolButton waveButton3 = CreateToolButton(resources, Resources2.ccf("", 62707));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton3);
            waveButton3.Clicked += new System.EventHandler(OnWaveTypeButton3Clicked);

            Gtk.ToolButton waveButton4 = CreateToolButton(resources, Resources2.ccf("", 62766));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton4);
            waveButton4.Clicked += new System.EventHandler(OnWaveTypeButton4Clicked);

            Gtk.ToolButton waveButton5 = CreateToolButton(resources, Resources2.ccf("", 57761));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton5);
            waveButton5.Clicked += new System.EventHandler(OnWaveTypeButton5Clicked);

            Gtk.ToolButton waveButton6 = CreateToolButton(resources, Resources2.ccf("", 63463));

            ((Gtk.Container)buttonBox).Add((Gtk.Widget)waveButton6);
            waveButton6.Clicked += new System.EventHandler(OnWaveTypeButton6Clicked);

            ((Gtk.Container)buttonBox).Add((Gtk.Widget)new Gtk.SeparatorToolItem());

            // Label texts come from the resource manager under decoded keys. The spin buttons and
            // duty control that follow use their own keys for tooltips.
            Gtk.Label label64 = new Gtk.Label(resources.GetString(Resources2.ccf("", 61324)));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)label64);

            // The three spin buttons start with identical defaults from CreateSpinButton. Only the
            // voltage spins then change their increments and displayed digits.
            numCyclesSpin = CreateSpinButton(resources, Resources2.ccf("", 57895));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)numCyclesSpin);

            Gtk.Label label65 = new Gtk.Label(resources.GetString(Resources2.ccf("", 58989)));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)label65);

            minVoltageSpin = CreateSpinButton(resources, Resources2.ccf("", 60884));
            // Step and page increment are set to the same value, so arrow clicks and page keys
            // move the voltage by the same amount.
            minVoltageSpin.SetIncrements(Constants.ckl(16), Constants.ckl(16));
            minVoltageSpin.Digits = (uint)Constants.cbx(0);
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)minVoltageSpin);

            Gtk.Label label66 = new Gtk.Label(resources.GetString(Resources2.ccf("", 58193)));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)label66);

            maxVoltageSpin = CreateSpinButton(resources, Resources2.ccf("", 60128));
            maxVoltageSpin.SetIncrements(Constants.ckl(16), Constants.ckl(16));
            maxVoltageSpin.Digits = (uint)Constants.cbx(0);
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)maxVoltageSpin);

            Gtk.Label label67 = new Gtk.Label(resources.GetString(Resources2.ccf("", 60743)));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)label67);

            // The duty-cycle control is a PlotArea built with an empty title. Its tooltip comes
            // from the resources like the other controls.
            dutyCycleControl = new PlotArea(string.Empty, Constants.cbx(2) != 0, Constants.cbx(6));
            ((Gtk.Widget)dutyCycleControl).TooltipText = ResourceStrings.aaj(resources, Resources2.ccf("", 59217));
            ((Gtk.Container)buttonBox).Add((Gtk.Widget)dutyCycleControl);
        }

        /// <summary>
        /// One key drives both the button image and the tooltip: the image is looked up under the
        /// key plus a fixed suffix, and the tooltip under the key alone. The button label is empty.
        /// </summary>
        private static Gtk.ToolButton CreateToolButton(System.Resources.ResourceManager resources, string key)
        {
            return new Gtk.ToolButton((Gtk.Widget)ImageConverter.chw(resources, string.Concat(key, Resources2.ccf("", 61401))), string.Empty)
            {
                TooltipText = ResourceStrings.aaj(resources, key)
            };
        }

        /// <summary>
        /// The Adjustment arguments are value, lower, upper, step increment, page increment and
        /// page size, all from Constants. These are placeholders until UpdateControls applies real
        /// ranges. The SpinButton also takes a climb rate and a digit count.
        /// </summary>
        private static Gtk.SpinButton CreateSpinButton(System.Resources.ResourceManager resources, string key)
        {
            return new Gtk.SpinButton(new Gtk.Adjustment(Constants.ckl(5), Constants.ckl(5), Constants.ckl(6), Constants.ckl(7), Constants.ckl(7), Constants.ckl(5)), Constants.ckl(7), (uint)Constants.cbx(2))
            {
                TooltipText = ResourceStrings.aaj(resources, key)
            };
        }

        /// <summary>
        /// The service is notified before Destroy, while the dialog and its widgets still exist.
        /// Cancel follows the same order.
        /// </summary>
        private void OnOkClicked(object c, System.EventArgs e)
        {
            ToolbarServices.__nbd7333b06d436e7cae2560e0(c, e);
            ((Gtk.Object)this).Destroy();
        }

        private void OnCancelClicked(object c, System.EventArgs e)
        {
            ToolbarServices.__n216a6bbd2653609466e44d1a(c, e);
            ((Gtk.Object)this).Destroy();
        }

        /// <summary>
        /// The import dialog gets this dialog as parent, the shared parameters object, and a bool
        /// callback bound to that same object. Run blocks until the import dialog finishes, and
        /// only then is it destroyed.
        /// </summary>
        private void OnImportClicked(object c, System.EventArgs e)
        {
            SampleImportDialog importDialog = new SampleImportDialog(this, ToolbarServices.__nd3bff2f46df9d97c71c9e1e2(), new System.Action<bool>(ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__nd3bff2f46df9d97c71c9e1e2));
            ((Gtk.Widget)importDialog).ShowAll();
            importDialog.Run();
            ((Gtk.Object)importDialog).Destroy();
        }

        //  Button clicked events

        private void OnWaveTypeButton1Clicked(object c, System.EventArgs e)
        {
            // The six click handlers differ only in the value cast to AWGWaveType, which comes
            // from Constants.cbx.
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(0));
        }

        private void OnWaveTypeButton2Clicked(object c, System.EventArgs e)
        {
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(3));
        }

        private void OnWaveTypeButton3Clicked(object c, System.EventArgs e)
        {
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(4));
        }

        private void OnWaveTypeButton4Clicked(object c, System.EventArgs e)
        {
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(9));
        }

        private void OnWaveTypeButton5Clicked(object c, System.EventArgs e)
        {
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(11));
        }

        private void OnWaveTypeButton6Clicked(object c, System.EventArgs e)
        {
            this.SetWaveType((Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType)Constants.cbx(29));
        }

        //  Value changed events

        private void OnDutyCycleChanged(object c, System.EventArgs e)
        {
            // The duty control's current value, cex, is pushed as is, with no conversion.
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__nd3bff2f46df9d97c71c9e1e2(dutyCycleControl.cex);
        }

        private void OnMaxVoltageChanged(object c, System.EventArgs e)
        {
            // The spin's double value is narrowed to float before it reaches the parameters
            // object. The minimum-voltage handler does the same.
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__n5af0acca57065538ce20fc86((float)maxVoltageSpin.Value);
        }

        private void OnMinVoltageChanged(object c, System.EventArgs e)
        {
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__nd3bff2f46df9d97c71c9e1e2((float)minVoltageSpin.Value);
        }

        private void OnNumCyclesChanged(object c, System.EventArgs e)
        {
            // Cycle and point counts are read with ValueAsInt, so the parameters object receives
            // whole numbers.
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__n5af0acca57065538ce20fc86(numCyclesSpin.ValueAsInt);
        }

        private void OnPointCountChanged(object c, System.EventArgs e)
        {
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__nd3bff2f46df9d97c71c9e1e2(pointCountSpin.ValueAsInt);
        }

        //  Waveform type button actions

        private void SetWaveType(Velbebex.GarraRio.Toolbars.Siggen.ArbitraryWaveformGenerator.AWGWaveType waveType)
        {
            // All wave-type buttons end here, so a change to how a wave type is applied needs only
            // this method.
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2().__nd3bff2f46df9d97c71c9e1e2(waveType);
        }

        protected override void OnShown()
        {
            // The service is notified with null sender and args before the base class shows the
            // dialog.
            ToolbarServices.__nd3bff2f46df9d97c71c9e1e2(null, null);
            base.OnShown();
        }

        protected override void OnClose()
        {
            // The close notification also passes nulls and runs before the base close handling.
            ToolbarServices.__n5af0acca57065538ce20fc86(null, null);
            base.OnClose();
        }

        /// <summary>
        /// These setters only toggle Sensitive. A disabled control greys out and ignores input, but
        /// keeps its value.
        /// </summary>
        public bool NumCyclesEnabled
        {
            set
            {
                ((Gtk.Widget)numCyclesSpin).Sensitive = value;
            }
        }

        public bool MinVoltageEnabled
        {
            set
            {
                ((Gtk.Widget)minVoltageSpin).Sensitive = value;
            }
        }

        public bool MaxVoltageEnabled
        {
            set
            {
                ((Gtk.Widget)maxVoltageSpin).Sensitive = value;
            }
        }

        public bool DutyCycleEnabled
        {
            set
            {
                ((Gtk.Widget)dutyCycleControl).Sensitive = value;
            }
        }

        public void EnableUndo(bool status)
        {
            ((Gtk.Widget)undoButton).Sensitive = status;
        }

        public void EnableRedo(bool status)
        {
            ((Gtk.Widget)redoButton).Sensitive = status;
        }

        public void EnableNormalize(bool status)
        {
            ((Gtk.Widget)normalizeButton).Sensitive = status;
        }

        /// <summary>
        /// Line and smooth mode requests are accepted and ignored.
        /// </summary>
        public void LineModeSetPressed(bool pressed)
        {

        }

        public void SmoothModeSetPressed(bool pressed)
        {

        }

        /// <summary>
        /// Each block runs only when its range is non-null, and follows the same order: detach the
        /// handler, set the range, set the value, reattach. Setting the range first lets the value
        /// fall inside it. For example, range 1..50 with value 10 shows 10 without calling back
        /// into parameters. Removing a handler that is not subscribed does nothing in C#, so the
        /// first call is what attaches these handlers.
        /// </summary>
        public void UpdateControls()
        {
            ISignalParameters parameters = ToolbarServices.__nd3bff2f46df9d97c71c9e1e2();

            if (parameters.__nd3bff2f46df9d97c71c9e1e2() != (ValueRange<int>)null)
            {
                pointCountSpin.ValueChanged -= new System.EventHandler(OnPointCountChanged);
                pointCountSpin.SetRange((double)parameters.__nd3bff2f46df9d97c71c9e1e2().Min, (double)parameters.__nd3bff2f46df9d97c71c9e1e2().Max);
                // The value is read into a double before assignment. The other blocks assign their
                // values inline.
                double pointCount = parameters.__nd3bff2f46df9d97c71c9e1e2();
                pointCountSpin.Value = pointCount;
                pointCountSpin.ValueChanged += new System.EventHandler(OnPointCountChanged);
            }

            if (parameters.__n5af0acca57065538ce20fc86() != (ValueRange<int>)null)
            {
                numCyclesSpin.ValueChanged -= new System.EventHandler(OnNumCyclesChanged);
                numCyclesSpin.SetRange((double)parameters.__n5af0acca57065538ce20fc86().Min, (double)parameters.__n5af0acca57065538ce20fc86().Max);
                numCyclesSpin.Value = (double)parameters.__nbd7333b06d436e7cae2560e0();
                numCyclesSpin.ValueChanged += new System.EventHandler(OnNumCyclesChanged);
            }

            if (parameters.__nd3bff2f46df9d97c71c9e1e2() != (ValueRange<float>)null)
            {
                minVoltageSpin.ValueChanged -= new System.EventHandler(OnMinVoltageChanged);
                minVoltageSpin.SetRange((double)parameters.__nd3bff2f46df9d97c71c9e1e2().Min, (double)parameters.__nd3bff2f46df9d97c71c9e1e2().Max);
                minVoltageSpin.Value = (double)parameters.__nd3bff2f46df9d97c71c9e1e2();
                minVoltageSpin.ValueChanged += new System.EventHandler(OnMinVoltageChanged);
            }

            if (parameters.__n5af0acca57065538ce20fc86() != (ValueRange<float>)null)
            {
                maxVoltageSpin.ValueChanged -= new System.EventHandler(OnMaxVoltageChanged);
                maxVoltageSpin.SetRange((double)parameters.__n5af0acca57065538ce20fc86().Min, (double)parameters.__n5af0acca57065538ce20fc86().Max);
                maxVoltageSpin.Value = (double)parameters.__nbd7333b06d436e7cae2560e0();
                maxVoltageSpin.ValueChanged += new System.EventHandler(OnMaxVoltageChanged);
            }

            // The duty control uses its own event, cey, so that is what gets detached while cew
            // and cex are written.
            if (parameters.__nd3bff2f46df9d97c71c9e1e2() != (ValueRange<Velbebex.__nc52c5cb159fd21bc7eede5ba>)null)
            {
                dutyCycleControl.cey -= new System.EventHandler(OnDutyCycleChanged);
                dutyCycleControl.cew = parameters.__nd3bff2f46df9d97c71c9e1e2();
                dutyCycleControl.cex = parameters.__nd3bff2f46df9d97c71c9e1e2();
                dutyCycleControl.cey += new System.EventHandler(OnDutyCycleChanged);
            }
        }

        /// <summary>
        /// Zoom and busy-form members have empty bodies, so callers get no visible effect from
        /// them.
        /// </summary>
        public void UpdateZoomControls(bool forceDisabling)
        {
        }

        public void SetCursorText(string text)
        {
            cursorLabel.Text = text;
        }

        /// <summary>
        /// The same object serves as both view and GUI, so callers get this instance back.
        /// </summary>
        public IToolbarGui ToolbarGui
        {
            get
            {
                return this;
            }
        }

        public IWaveFormControl WaveFormControl
        {
            get
            {
                return waveFormControl;
            }
        }

        public IButton OkButton
        {
            get
            {
                return okButton;
            }
        }

        public bool ApplyButtonEnabled
        {
            set
            {
                ((Gtk.Widget)applyButton).Sensitive = value;
            }
        }

        public void ShowBusyForm(System.Action cancelledCallback, string message, float steps, BusyFormMode mode)
        {
        }

        public void CloseBusyForm()
        {
        }

        /// <summary>
        /// Error messages passed here are discarded.
        /// </summary>
        public void SetErrorOkButton(string message)
        {
        }

        public void SetErrorInAction(string message)
        {
        }
    }
}
