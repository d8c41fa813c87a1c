using Velbebex.Common.Dal.Settings;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex
{
    /// <summary>
    /// Tool strip that is used to access advanced trigger settings.
    /// </summary>
    internal partial class TriggerToolbar : Gtk.Toolbar, IScopeView
    {
        /// <summary>
        /// Stores the presenter and adds the event handlers.
        /// </summary>
        /// <param name="triggerPresenter"></param>
        public void BindPresenter(ITriggerPresenter triggerPresenter)
        {
            presenter = triggerPresenter;

            modeCombo.Combo.Changed += OnModeChanged;
            advancedButton.Pressed += OnAdvancedPressed;
            sourceCombo.Combo.Changed += OnSourceChanged;
            risingButton.Pressed += OnRisingPressed;
            fallingButton.Pressed += OnFallingPressed;
            thresholdSpin.ValueChanged += OnThresholdChanged;
            pretriggerSpin.ValueChanged += OnPretriggerChanged;
            delayCheck.Toggled += OnDelayToggled;
            delaySpin.ValueChanged += OnDelayChanged;
            rapidBlocksSpin.ValueChanged += OnRapidBlocksChanged;
        }

        /// <summary>
        /// Shows the advanced trigger popup above the pressed button.
        /// </summary>
        private void OnAdvancedPressed(object sender, EventArgs e)
        {
            int x, y;
            parentWindow.GetPosition(out x, out y);

            var allocation = ((Gtk.Widget)sender).Allocation;
            x += allocation.Left;
            y += allocation.Top;

            popupMenu.ShowAll();
            y -= popupMenu.Allocation.Height;
            popupMenu.Move(x, y);
        }

        /// <summary>
        /// Passes the trigger threshold value to the presenter
        /// after it has changed.
        /// </summary>
        private void OnThresholdChanged(object sender, EventArgs e)
        {
            if (presenter.GetTriggerSettings() != null)
            {
                presenter.GetTriggerSettings().Threshold1Scaled = thresholdSpin.Value;
            }
            // Save settings
            presenter.SaveSettings();
        }

        /// <summary>
        /// Passes the trigger time delay value to the presenter
        /// after it has changed.
        /// </summary>
        private void OnDelayChanged(object sender, EventArgs e)
        {
            if (presenter.GetSettings() != null)
            {
                presenter.GetSettings().TriggerAdapter.TimingAdapter.TimeDelay = delaySpin.Value;
            }
            presenter.SaveSettings();
        }

        /// <summary>
        /// Changes the delay switch state in the presenter
        /// to match the state of the toggle button.
        /// </summary>
        private void OnDelayToggled(object sender, EventArgs e)
        {
            presenter.SetDelayTrigger(delayCheck.Active);
        }

        /// <summary>
        /// Passes the pre-trigger value to the presenter
        /// after it has changed.
        /// </summary>
        private void OnPretriggerChanged(object sender, EventArgs e)
        {
            if (presenter.GetSettings() != null)
            {
                presenter.GetSettings().TriggerAdapter.TimingAdapter.Pretrigger = pretriggerSpin.Value;
            }
            presenter.SaveSettings();
        }

        /// <summary>
        /// Passes the number of rapid blocks to the presenter
        /// after it has changed.
        /// </summary>
        private void OnRapidBlocksChanged(object sender, EventArgs e)
        {
            if (presenter.GetSettings() != null)
            {
                presenter.GetSettings().DeviceModel.Capture.NumRapidBlocks = (int)rapidBlocksSpin.Value.Value;
            }
        }

        /// <summary>
        /// Changes the trigger direction to 'falling' in the presenter.
        /// </summary>
        private void OnFallingPressed(object sender, EventArgs e)
        {
            presenter.SetThresholdDirection(TriggerThresholdDirection.Falling);
        }

        /// <summary>
        /// Changes the trigger direction to 'rising' in the presenter.
        /// </summary>
        private void OnRisingPressed(object sender, EventArgs e)
        {
            presenter.SetThresholdDirection(TriggerThresholdDirection.Rising);
        }

        /// <summary>
        /// Set the trigger source value in the presenter after the
        /// user has changed the ComboBox value.
        /// </summary>
        private void OnSourceChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(sourceCombo.SelectedText))
            {
                presenter.SetTriggerSource(sourceCombo.SelectedText);
            }
        }

        /// <summary>
        /// Sets the trigger mode based on the selection in the ComboBox.
        /// </summary>
        private void OnModeChanged(object sender, EventArgs e)
        {
            presenter.SetMode(modeCombo.Combo.SelectedIndex);
        }

        /// <summary>
        /// Populates the trigger source ComboBox.
        /// </summary>
        /// <param name="channels">List of channels to display in the ComboBox.</param>
        /// <param name="index">Index of the ComboBox item to display.</param>
        public void PopulateChannels(IList channels, int index)
        {
            object[] arr = new object[channels.Count];

            channels.CopyTo(arr, 0);
            sourceCombo.SetItems(arr);
            sourceCombo.ActiveIndex = index;
        }

        public void PopulateModes(ReadOnlyCollection<TriggerMode> modeChoices, int index)
        {
            modeCombo.Combo.SetItems(modeChoices.ToArray());
            modeCombo.Combo.SelectedIndex = index;
        }

        public void PopulateDirection(TriggerThresholdDirection direction)
        {
        }

        /// <summary>
        /// Sets the toggle button to the requested state.
        /// </summary>
        /// <param name="isDelayed">True if the switch is toggled on.</param>
        public void PopulateDelayTriggerSwitch(bool isDelayed)
        {
            delayCheck.Active = isDelayed;
        }

        public void AdvancedTriggersEnabled(bool enabled)
        {
            advancedButton.Sensitive = enabled;
        }

        public void ModeEnabled(bool enabled)
        {
            modeCombo.Sensitive = enabled;
        }

        public void SourceEnabled(bool enabled)
        {
            sourceCombo.Sensitive = enabled;
        }

        public void DirectionsEnabled(bool enabled)
        {
            risingButton.Sensitive = fallingButton.Sensitive = enabled;
        }

        public void ThresholdEnabled(bool enabled)
        {
            thresholdSpin.Sensitive = enabled;
        }

        public void PreTriggerEnabled(bool enabled)
        {
            pretriggerSpin.Sensitive = enabled;
        }

        public void PostTriggerEnabled(bool enabled)
        {
            delaySpin.Sensitive = enabled;
        }

        public void DelayEnabled(bool enabled)
        {
            delayCheck.Sensitive = enabled;
        }

        public void RapidEnabled(bool enabled)
        {
            rapidContainer.Visible = enabled;
            rapidContainer.Sensitive = enabled;

            rapidBlocksSpin.Visible = enabled;
            rapidBlocksSpin.Sensitive = enabled;
        }

        public void SetDelayVisible(bool visible)
        {
            delaySpin.Visible = visible;
        }

        /// <summary>
        /// Populate the advanced trigger UI elements with the values from the presenter.
        /// </summary>
        public void UpdateControls()
        {
            var settings = presenter.GetSettings();
            if (settings == null)
            {
                return;
            }
            var triggerSettings = presenter.GetTriggerSettings();
            if (triggerSettings != null)
            {
                thresholdSpin.Range = presenter.GetTriggerSettings().Threshold1ScaledRange;
                thresholdSpin.Value = presenter.GetTriggerSettings().Threshold1Scaled;
            }

            pretriggerSpin.Range = presenter.GetSettings().TriggerAdapter.TimingAdapter.PretriggerRange;
            pretriggerSpin.Value = presenter.GetSettings().TriggerAdapter.TimingAdapter.Pretrigger;

            delaySpin.Range = presenter.GetSettings().TriggerAdapter.TimingAdapter.TimeDelayRange;
            delaySpin.Value = presenter.GetSettings().TriggerAdapter.TimingAdapter.TimeDelay;

            rapidBlocksSpin.Value = new ScaledValue(
                        (float)presenter.GetSettings().DeviceModel.Capture.NumRapidBlocks, rapidBlocksUnit);
        }

        /// <summary>
        /// Used to suppress ViewModel event handling.
        /// </summary>
        public bool SuppressEvents
        {
            set
            {
                suppressEvents = value;
            }
            private get
            {
                return suppressEvents;
            }
        }
    }
}
