/*
 * Builds a modal GTK dialog for measurement settings and exposes its widgets through
 * IMeasurementDialog properties, so that a MeasurementSettingsPresenter can fill, show, hide and
 * read them. The constructor lays out a main table with channel, measurement-type and scope
 * selectors, followed by an options frame that stacks two tables: scope options (threshold
 * selection, a pair of ruler radio buttons and a hysteresis control) and spectrum options (peak
 * span and three harmonic spin buttons). The presenter is created only after every widget exists
 * and ShowAll has run, and it is then subscribed to measurement-type changes. The presenter then
 * drives the layout mostly through the visibility setters, which also set sensitivity, so a hidden
 * section cannot take input.
 */
namespace Velbebex
{
    using Velbebex;
    using Velbebex.Common;
    using Velbebex.Common.Controls.Properties;
    using Velbebex.GarraRio.ProcessingBlocks.Measurements;
    using Velbebex.GarraRio.Views;
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using Gtk;

    /// <summary>
    /// Dialog view whose widget state is read and written through the interface properties below,
    /// while the decisions are left to the presenter.
    /// </summary>
    internal class MeasurementSettingsDialog : Dialog, IMeasurementDialog
    {
        private EnumSelector<string> measurementTypeCombo;
        /// <summary>
        /// Backing store for the DialogResult property; only this class can read it back.
        /// </summary>
        private System.Windows.Forms.DialogResult dialogResult;
        private Frame optionsFrame;
        private Table scopeOptionsTable;
        /// <summary>
        /// Created at the end of the constructor, and receives both the Cancel response and
        /// measurement-type changes.
        /// </summary>
        private MeasurementSettingsPresenter presenter;
        private Label thresholdSelectionLabel;
        private EnumSelector<string> thresholdSelectionCombo;
        private Label rulersLabel;
        private PlotArea hysteresisControl;
        private Label hysteresisLabel;
        private Table spectrumOptionsTable;
        private RangeSpinButton peakSpanSpin;
        private RangeSpinButton harmonicCountSpin;
        private RangeSpinButton harmonicLimitSpin;
        private RangeSpinButton harmonicThresholdSpin;
        private EnumSelector<Channel> channelCombo;
        private EnumSelector<MeasurementScope> scopeCombo;
        private RadioBoxItem rulerRadioOne;
        private RadioBoxItem rulerRadioTwo;

        /// <summary>
        /// Spectrum variant: it uses the spectrum settings title and passes null for both the
        /// preset collection and the advanced parameters, so the presenter gets those nulls.
        /// </summary>
        public static MeasurementSettingsDialog Create(Window window, DataSource dataSource, ChannelSource settings, ViewType viewType) => 
            new MeasurementSettingsDialog(window, AppResources.GetString("FormSpectrumMeasurementSettings_Title", true, false), dataSource, settings, null, viewType, null);

        /// <summary>
        /// Variant with presets and advanced parameters; only the title key and these two extra
        /// arguments differ from the other factory.
        /// </summary>
        public static MeasurementSettingsDialog Create(Window window, DataSource dataSource, ChannelSource settings, MeasurementSource presetCollection, ViewType viewType, AdvancedMeasurementSettings parameters) => 
            new MeasurementSettingsDialog(window, AppResources.GetString("FormEyeHeightSettings_Title", true, false), dataSource, settings, presetCollection, viewType, parameters);

        /// <summary>
        /// The order matters here: widgets are built, strings are released, buttons are added,
        /// everything is shown, and only then is the presenter created and wired.
        /// </summary>
        public MeasurementSettingsDialog(Window window, string title, DataSource dataSource, ChannelSource settings, MeasurementSource presetCollection, ViewType viewType, AdvancedMeasurementSettings parameters) : base(title, window, DialogFlags.Modal)
        {
            // Every label text below is read from this manager before it is released after the
            // last table.
            ResourceManager resources = new ResourceManager(typeof(DialogStrings));

            // Each row gets a label in column 0 and its control in column 1, and
            // childPositionIndex picks the row; this table fills rows 0 to 2.
            Table frmMain = new Table(4, 2, false) {
                RowSpacing = 5,
                ColumnSpacing = 5
            };
            base.VBox.PackStart(frmMain, false, false, 0);
            // Current row index, advanced after each label/control pair and reset to 0 whenever a
            // new table starts.
            uint childPositionIndex = 0;
            Label channelLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_Channel"));
            channelLabel.SetAlignment(0f, 0.5f);
            frmMain.Attach(channelLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.channelCombo = new EnumSelector<Channel>();
            frmMain.Attach(this.channelCombo, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);

            childPositionIndex++;
            Label measurementTypeLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_MeasurementType"));
            measurementTypeLabel.SetAlignment(0f, 0.5f);
            frmMain.Attach(measurementTypeLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.measurementTypeCombo = new EnumSelector<string>();
            frmMain.Attach(this.measurementTypeCombo, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);

            childPositionIndex++;
            Label scopeLabel = new Label(resources.GetString("FormSpectrumViewMeasurementSettings_ScopeOne"));
            scopeLabel.SetAlignment(0f, 0.5f);
            frmMain.Attach(scopeLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.scopeCombo = new EnumSelector<MeasurementScope>();
            frmMain.Attach(this.scopeCombo, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);

            // The frame holds a VBox with the scope table above the spectrum table, so the
            // presenter can show either one, both or neither inside the same frame.
            this.optionsFrame = new Frame(resources.GetString("FormSpectrumMeasurementSettings_Options"));
            base.VBox.PackStart(this.optionsFrame, false, false, 0);
            VBox vBox = new VBox();
            this.optionsFrame.Add(vBox);

            this.scopeOptionsTable = new Table(4, 2, false);
            vBox.PackStart(this.scopeOptionsTable, false, false, 0);
            childPositionIndex = 0;
            this.thresholdSelectionLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_PeakThresholdSelection"));
            this.scopeOptionsTable.Attach(this.thresholdSelectionLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.thresholdSelectionCombo = new EnumSelector<string>();
            // Item order defines the index meaning used by ThresholdSelectionSelectedIndex: 0 is
            // the automatic choice and 1 is the rulers choice, so reordering these strings changes
            // what the presenter reads.
            this.thresholdSelectionCombo.SetItems(new string[] {
                resources.GetString("FormSpectrumMeasurementSettings_ThresholdAuto"),
                resources.GetString("FormSpectrumMeasurementSettings_ThresholdRulers")
            });
            this.thresholdSelectionCombo.Active = 0;
            this.scopeOptionsTable.Attach(this.thresholdSelectionCombo, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            this.rulersLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_PeakThresholdSelection"));
            this.scopeOptionsTable.Attach(this.rulersLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            // Passing null starts a new radio group; the second button joins it by passing this
            // one, so checking either button clears the other.
            this.rulerRadioOne = new RadioBoxItem(null, resources.GetString("FormSpectrumMeasurementSettings_UseChannelRulers"));
            this.scopeOptionsTable.Attach(this.rulerRadioOne, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            this.rulerRadioTwo = new RadioBoxItem(this.rulerRadioOne, resources.GetString("FormSpectrumMeasurementSettings_UseScopeRulers"));
            this.scopeOptionsTable.Attach(this.rulerRadioTwo, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            this.hysteresisLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_Hysteresis"));
            this.scopeOptionsTable.Attach(this.hysteresisLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            // The hysteresis range, default and value are all set later through the Hysteresis
            // properties, not here.
            this.hysteresisControl = new PlotArea(string.Empty, true, 3);
            this.scopeOptionsTable.Attach(this.hysteresisControl, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);

            this.spectrumOptionsTable = new Table(4, 2, false);
            vBox.PackStart(this.spectrumOptionsTable, false, false, 0);
            childPositionIndex = 0;
            Label peakSpanLabel = new Label(resources.GetString("FormSpectrumViewMeasurementSettings_PeakSpan"));
            this.spectrumOptionsTable.Attach(peakSpanLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.peakSpanSpin = new RangeSpinButton();
            // Each spin button gets fixed bounds: peak span 1 to 50, harmonic count 2 to 50,
            // harmonic limit 1 to 100 and harmonic threshold 0.1 to 100.
            this.peakSpanSpin.SetRange(1.0, 50.0);
            this.spectrumOptionsTable.Attach(this.peakSpanSpin, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            Label harmonicCountLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_HarmonicCount"));
            this.spectrumOptionsTable.Attach(harmonicCountLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.harmonicCountSpin = new RangeSpinButton();
            this.harmonicCountSpin.SetRange(2.0, 50.0);
            this.spectrumOptionsTable.Attach(this.harmonicCountSpin, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            Label harmonicLimitLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_HarmonicLimit"));
            this.spectrumOptionsTable.Attach(harmonicLimitLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.harmonicLimitSpin = new RangeSpinButton();
            this.harmonicLimitSpin.SetRange(1.0, 100.0);
            this.spectrumOptionsTable.Attach(this.harmonicLimitSpin, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            childPositionIndex++;
            Label harmonicThresholdLabel = new Label(resources.GetString("FormSpectrumMeasurementSettings_HarmonicThreshold"));
            this.spectrumOptionsTable.Attach(harmonicThresholdLabel, 0, 1, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);
            this.harmonicThresholdSpin = new RangeSpinButton();
            // Two decimal places let the threshold show its 0.1 lower bound and finer steps; the
            // other spins keep their default digits.
            this.harmonicThresholdSpin.Digits = 2;
            this.harmonicThresholdSpin.SetRange(0.1, 100.0);
            this.spectrumOptionsTable.Attach(this.harmonicThresholdSpin, 1, 2, childPositionIndex, childPositionIndex + 1, AttachOptions.Fill, AttachOptions.Fill, 2, 2);

            // Safe to release here because no further resource strings are read in this
            // constructor.
            resources.ReleaseAllResources();
            // Cancel is added before Ok, which sets their order in the action area.
            base.AddButton(Resources.CancelResource, ResponseType.Cancel);
            base.AddButton(Resources.OkResource, ResponseType.Ok);
            // ShowAll makes every child visible, so it runs before the presenter is created;
            // otherwise it would undo any hiding the presenter does during its setup.
            base.ShowAll();
            // The presenter receives this dialog as its view, along with all the constructor
            // arguments, including any nulls passed by the first factory.
            this.presenter = new MeasurementSettingsPresenter(this, dataSource, settings, presetCollection, viewType, parameters);
            // The handler is attached only after the presenter exists, so selection changes made
            // while the presenter is being constructed do not reach OnMeasurementTypeChanged.
            this.measurementTypeCombo.Changed += new EventHandler(this.presenter.OnMeasurementTypeChanged);
        }

        /// <summary>
        /// Cancel is forwarded to the presenter; Ok destroys the dialog; in every case the response
        /// is then passed on to the base class.
        /// </summary>
        protected override void OnResponse(ResponseType response_id)
        {
            if (response_id == ResponseType.Cancel)
            {
                this.presenter.OnCancel(this, EventArgs.Empty);
            }
            else if (response_id == ResponseType.Ok)
            {
                base.Destroy();
            }
            base.OnResponse(response_id);
        }

        public System.Windows.Forms.DialogResult DialogResult
        {
            set
            {
                this.dialogResult = value;
            }
            private get
            {
                return this.dialogResult;
            }
        }

        /// <summary>
        /// Write-only: the label and combo are hidden and disabled together, so a hidden combo
        /// cannot still change its selection.
        /// </summary>
        public bool ThresholdSelectionEnabled
        {
            set
            {
                this.thresholdSelectionLabel.Visible = value;
                this.thresholdSelectionCombo.Visible = value;
                this.thresholdSelectionCombo.Sensitive = value;
            }
        }

        /// <summary>
        /// Raw combo index, whose meaning comes from the item order set in the constructor (0
        /// automatic, 1 rulers).
        /// </summary>
        public int ThresholdSelectionSelectedIndex
        {
            get
            {
                return this.thresholdSelectionCombo.Active;
            }
            set
            {
                this.thresholdSelectionCombo.Active = value;
            }
        }

        /// <summary>
        /// Write-only; the presenter reads the chosen channel through ChannelComboSelectedItem
        /// instead.
        /// </summary>
        public int ChannelComboSelectedIndex
        {
            set
            {
                this.channelCombo.Active = value;
            }
        }

        public Channel ChannelComboSelectedItem =>
            this.channelCombo.SelectedItem;

        /// <summary>
        /// Replaces all channel items with a copy of the list's contents; a null list throws at
        /// ToArray.
        /// </summary>
        public void ChannelComboUpdateRange(System.Collections.Generic.List<Channel> range)
        {
            this.channelCombo.SetItems(range.ToArray());
        }

        public int ScopeComboSelectedIndex
        {
            set
            {
                this.scopeCombo.Active = value;
            }
        }

        public MeasurementScope ScopeComboSelectedItem =>
            this.scopeCombo.SelectedItem;

        /// <summary>
        /// Used together with ScopeComboItemsAdd to rebuild the scope list one item at a time.
        /// </summary>
        public void ScopeComboItemsClear()
        {
            this.scopeCombo.ClearItems();
        }

        public void ScopeComboItemsAdd(MeasurementScope item)
        {
            this.scopeCombo.AddItem(item);
        }

        /// <summary>
        /// Readable as well as writable, unlike the channel and scope indices, so the presenter can
        /// react to the current measurement type.
        /// </summary>
        public int MeasurementTypeComboSelectedIndex
        {
            get
            {
                return this.measurementTypeCombo.Active;
            }
            set
            {
                this.measurementTypeCombo.Active = value;
            }
        }

        public string MeasurementTypeComboSelectedItem =>
            this.measurementTypeCombo.SelectedItem;

        /// <summary>
        /// Clear-then-add lets the presenter rebuild the type list; any selection change this
        /// causes goes to OnMeasurementTypeChanged once it is subscribed.
        /// </summary>
        public void MeasurementTypeComboItemsClear()
        {
            this.measurementTypeCombo.ClearItems();
        }

        public void MeasurementTypeComboItemsAdd(string item)
        {
            this.measurementTypeCombo.AddItem(item);
        }

        /// <summary>
        /// The setter changes both sensitivity and visibility, while the getter reports visibility
        /// only.
        /// </summary>
        public bool MeasurementOptionsVisible
        {
            get
            {
                return this.optionsFrame.Visible;
            }
            set
            {
                this.optionsFrame.Sensitive = value;
                this.optionsFrame.Visible = value;
            }
        }

        /// <summary>
        /// The same pattern as MeasurementOptionsVisible, applied to the scope table alone within
        /// the frame.
        /// </summary>
        public bool ScopeOptionsVisible
        {
            get
            {
                return this.scopeOptionsTable.Visible;
            }
            set
            {
                this.scopeOptionsTable.Sensitive = value;
                this.scopeOptionsTable.Visible = value;
            }
        }

        /// <summary>
        /// The same pattern as MeasurementOptionsVisible, applied to the spectrum table alone
        /// within the frame.
        /// </summary>
        public bool SpectrumOptionsVisible
        {
            get
            {
                return this.spectrumOptionsTable.Visible;
            }
            set
            {
                this.spectrumOptionsTable.Sensitive = value;
                this.spectrumOptionsTable.Visible = value;
            }
        }

        /// <summary>
        /// Changes sensitivity only, so the peak span spin stays visible but greyed out when false.
        /// </summary>
        public bool SpectrumPeakSpanEnabled
        {
            set
            {
                this.peakSpanSpin.Sensitive = value;
            }
        }

        /// <summary>
        /// Toggles the three harmonic spins together through their Enabled property and leaves the
        /// peak span spin alone.
        /// </summary>
        public void HarmonicPanelEnabled(bool enabled)
        {
            this.harmonicCountSpin.Enabled = enabled;
            this.harmonicLimitSpin.Enabled = enabled;
            this.harmonicThresholdSpin.Enabled = enabled;
        }

        /// <summary>
        /// Copies the four stored values into the spin buttons, casting HarmonicThreshold to float
        /// first; a null settings object throws on the first access.
        /// </summary>
        public void SetupAdvancedOptions(AdvancedMeasurementSettings settings)
        {
            this.harmonicCountSpin.Value = settings.HarmonicCount;
            this.harmonicLimitSpin.Value = settings.HarmonicLimit;
            this.harmonicThresholdSpin.Value = (float) settings.HarmonicThreshold;
            this.peakSpanSpin.Value = settings.PeakSpan;
        }

        /// <summary>
        /// The setter shows or hides the rulers label and both radio buttons together, so the
        /// getter can read any one of them and uses the second button.
        /// </summary>
        public bool UseChannelRulersEnabled
        {
            get
            {
                return this.rulerRadioTwo.Visible;
            }
            set
            {
                this.rulersLabel.Visible = value;
                this.rulerRadioTwo.Visible = value;
                this.rulerRadioOne.Visible = value;
            }
        }

        /// <summary>
        /// Sets the radio pair as complements: true checks the channel-rulers button and unchecks
        /// the scope-rulers button, and false does the reverse; the getter reads only the first
        /// button.
        /// </summary>
        public bool UseChannelRulersChecked
        {
            get
            {
                return this.rulerRadioOne.Checked;
            }
            set
            {
                bool flag = value;
                this.rulerRadioOne.Checked = flag;
                this.rulerRadioTwo.Checked = !flag;
            }
        }

        /// <summary>
        /// Label and control are toggled together; the getter reports the control's visibility.
        /// </summary>
        public bool HysteresisEnabled
        {
            get
            {
                return this.hysteresisControl.Visible;
            }
            set
            {
                this.hysteresisLabel.Visible = value;
                this.hysteresisControl.Visible = value;
            }
        }

        /// <summary>
        /// The setter hands the allowed hysteresis range to the plot area.
        /// </summary>
        public ValueRange<MeasurementValue> HysteresisRange
        {
            get
            {
                return null;
            }
            set
            {
                this.hysteresisControl.Range = value;
            }
        }

        /// <summary>
        /// The setter passes the default hysteresis value through to the plot area.
        /// </summary>
        public MeasurementValue HysteresisDefault
        {
            get
            {
                return null;
            }
            set
            {
                this.hysteresisControl.DefaultValue = value;
            }
        }

        /// <summary>
        /// Reads and writes the plot area's current value directly, with no conversion in this
        /// class.
        /// </summary>
        public MeasurementValue Hysteresis
        {
            get
            {
                return this.hysteresisControl.Value;
            }
            set
            {
                this.hysteresisControl.Value = value;
            }
        }
    }
}
