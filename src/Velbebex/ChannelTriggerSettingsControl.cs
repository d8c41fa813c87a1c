/*
 * Lays out per-source trigger settings in a table and forwards edits to an
 * IChannelTriggerController. Each row has a label in the first column and its control spanning the
 * other two. The rows for threshold mode, second threshold and hysteresis are built only for input
 * channels, so those fields stay null otherwise, and the members that touch them check for null.
 * Setter methods push state into the widgets, and HookupEvents then connects widget events to
 * handlers that turn them into controller calls. Controller has to be set before events are hooked
 * and fired, because the handlers use it unguarded.
 */
using Gtk;
using System;
using Velbebex.Common.Dal.Settings;
using System.Linq;
using System.Collections.Generic;

namespace Velbebex
{
    internal partial class ChannelTriggerSettingsControl : Table, IChannelTriggerSettingsControl
    {
        public ChannelTriggerSettingsControl(int source, bool isInputChannel) : base(4, 3, false)
        {
            _source = source;
            // _isInputChannel must be stored before the layout below, because HasThresholdMode,
            // HasThreshold2 and HasHysteresis read it to decide which rows to build.
            _isInputChannel = isInputChannel;
            var resources = new System.Resources.ResourceManager(typeof(ChannelTriggerSettingsResources));

            // row counts upward as rows are attached. An output channel gets direction on row 0
            // and threshold 1 on row 1. An input channel gets threshold mode, direction, threshold
            // 1, threshold 2 and hysteresis on rows 0 to 4.
            uint row = 0;
            if (HasThresholdMode)
            {
                _radioButtonAdcThreshold = new RadioButton("ADC Count");
                Attach(_radioButtonAdcThreshold, 0, 1, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);

                // Created in the ADC button's group, so only one of the two can be active.
                _radioButtonScaledThreshold = new RadioButton(_radioButtonAdcThreshold, "Scaled Value");
                Attach(_radioButtonScaledThreshold, 1, 3, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
                row++;
            }

            Label labelChannelTriggerDirection = new Label(resources.GetString("ChannelTriggerDirection"));
            labelChannelTriggerDirection.SetAlignment(0f, 0.5f);
            Attach(labelChannelTriggerDirection, 0, 1, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
            _volatilityDirectionControl = new EnumSelector<string>();
            Attach(_volatilityDirectionControl, 1, 3, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
            row++;

            Label labelChannelTriggerThreshold1 = new Label(resources.GetString("ChannelTriggerThreshold1"));
            labelChannelTriggerThreshold1.SetAlignment(0f, 0.5f);
            Attach(labelChannelTriggerThreshold1, 0, 1, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
            _spN_lowerThresholdControl = new PlotArea(string.Empty, false, 3);
            Attach(_spN_lowerThresholdControl, 1, 3, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
            row++;

            if (HasThreshold2)
            {
                Label labelChannelTriggerThreshold2 = new Label(resources.GetString("ChannelTriggerThreshold2"));
                labelChannelTriggerThreshold2.SetAlignment(0f, 0.5f);
                Attach(labelChannelTriggerThreshold2, 0, 1, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
                _spN_upperThresholdControl = new PlotArea(string.Empty, false, 3);
                Attach(_spN_upperThresholdControl, 1, 3, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
                row++;
            }

            if (HasHysteresis)
            {
                Label labelChannelTriggerHysteresis = new Label(resources.GetString("ChannelTriggerHysteresis"));
                labelChannelTriggerHysteresis.SetAlignment(0f, 0.5f);
                Attach(labelChannelTriggerHysteresis, 0, 1, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
                _spN_hysteresisControl = new PlotArea(string.Empty, true, 3);
                Attach(_spN_hysteresisControl, 1, 3, row, row + 1, AttachOptions.Expand, AttachOptions.Expand, 3, 3);
            }
        }

        #region IChannelTriggerSettingsControl Members

        public IChannelTriggerController Controller
        {
            get => _controller;
            set => _controller = value;
        }

        /// <summary>
        /// Kept out of the constructor so the caller decides when widget changes begin reaching the
        /// controller. Values set on the widgets before this call produce no controller calls.
        /// </summary>
        public void HookupEvents()
        {
            if (_radioButtonAdcThreshold != null)
            {
                _radioButtonAdcThreshold.Toggled += OnThresholdModeChanged;
            }

            if (_radioButtonScaledThreshold != null)
            {
                _radioButtonScaledThreshold.Toggled += OnThresholdModeChanged;
            }

            _spN_lowerThresholdControl.ValueChanged += OnThreshold1Changed;
            if (_spN_upperThresholdControl != null)
            {
                _spN_upperThresholdControl.ValueChanged += OnThreshold2Changed;
            }

            if (_spN_hysteresisControl != null)
            {
                _spN_hysteresisControl.ValueChanged += OnHysteresisChanged;
            }

            if (_volatilityDirectionControl != null)
            {
                _volatilityDirectionControl.Changed += OnDirectionChanged;
            }
        }

        public void PopulateDirections(IEnumerable<string> directions)
        {
            _volatilityDirectionControl.SetItems(directions.ToArray());
        }

        /// <summary>
        /// Raw activates the ADC button and Scaled activates the scaled one. On an output channel
        /// both buttons are null and the call does nothing. Once events are hooked, this toggling
        /// is reported back through OnThresholdModeChanged.
        /// </summary>
        public void SetThresholdMode(TriggerThresholdMode thresholdMode)
        {
            if (_radioButtonAdcThreshold != null)
            {
                _radioButtonAdcThreshold.Active = thresholdMode == TriggerThresholdMode.Raw;
            }

            if (_radioButtonScaledThreshold != null)
            {
                _radioButtonScaledThreshold.Active = thresholdMode == TriggerThresholdMode.Scaled;
            }
        }

        public void SetDirection(int index)
        {
            _volatilityDirectionControl.Active = index;
        }

        public bool Threshold1Readonly
        {
            get => _threshold1Readonly;
            set => _threshold1Readonly = value;
        }

        /// <summary>
        /// Reads and sets the second-threshold control's Sensitive flag rather than its visibility.
        /// When that control does not exist, it reads false and ignores writes.
        /// </summary>
        public bool Threshold2Visible
        {
            get
            {
                if (_spN_upperThresholdControl != null)
                {
                    return _spN_upperThresholdControl.Sensitive;
                }

                return false;
            }
            set
            {
                if (_spN_upperThresholdControl != null)
                {

                    _spN_upperThresholdControl.Sensitive = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as Threshold2Visible, applied to the hysteresis control.
        /// </summary>
        public bool HysteresisVisible
        {
            get
            {
                if (_spN_hysteresisControl != null)
                {
                    return _spN_hysteresisControl.Sensitive;
                }

                return false;
            }
            set
            {
                if (_spN_hysteresisControl != null)
                {
                    _spN_hysteresisControl.Sensitive = value;
                }
            }
        }

        public bool HasThresholdMode => _isInputChannel;
        public bool HasThreshold2 => _isInputChannel;
        public bool HasHysteresis => _isInputChannel;

        #endregion

        /// <summary>
        /// A radio group raises Toggled on both buttons when the choice moves. For example, going
        /// from ADC to Scaled toggles both: the ADC button is now inactive and is skipped by the
        /// Active check, and only the Scaled button reports. The controller therefore gets one call
        /// per change.
        /// </summary>
        private void OnThresholdModeChanged(object sender, EventArgs e)
        {
            RadioButton item = sender as RadioButton;
            if (item == null)
            {
                return;
            }

            if (!item.Active)
            {
                return;
            }

            if (sender == _radioButtonAdcThreshold)
            {
                Controller.IntArgEvent(TriggerThresholdMode.Raw);
            }

            if (sender == _radioButtonScaledThreshold)
            {
                Controller.IntArgEvent(TriggerThresholdMode.Scaled);
            }
        }

        /// <summary>
        /// Hooked only when the hysteresis control exists, so the control is not null here. Its
        /// Value is unwrapped with .Value before assignment, while the threshold handlers pass
        /// Value as it is.
        /// </summary>
        private void OnHysteresisChanged(object sender, EventArgs e)
        {
            Controller.IntArgEvent().Hysteresis = _spN_hysteresisControl.Value.Value;
        }

        private void OnThreshold2Changed(object sender, EventArgs e)
        {
            Controller.IntArgEvent().Threshold2Scaled = _spN_upperThresholdControl.Value;
        }

        private void OnThreshold1Changed(object sender, EventArgs e)
        {
            Controller.IntArgEvent().Threshold1Scaled = _spN_lowerThresholdControl.Value;
        }

        /// <summary>
        /// Negative indexes are not forwarded; only a real selection reaches the controller.
        /// </summary>
        private void OnDirectionChanged(object sender, EventArgs e)
        {
            if (_volatilityDirectionControl.Active >= 0)
            {
                Controller.IntArgEvent(_volatilityDirectionControl.Active);
            }
        }
    }
}
