/*
 * Acts as the signal generator options view. The presenter pushes state into it through the
 * Populate and Enable methods, and the panel sends wave type changes back to it. Several Enable
 * methods combine the requested state with the check that the input type is Siggen. Those controls
 * therefore stay insensitive for any other input type, whatever the presenter asks. OnShown hides
 * the repeat and dual slope checks on the same condition. The bandwidth limit combo is optional
 * and is null-checked before use.
 */
#region using

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Siggen;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;

#endregion

namespace Velbebex
{
    internal partial class SiggenPanel : OptionsPanelBase, ISiggenView
    {
        protected override void OnShown()
        {
            _repeatSignalCheck.Visible = _inputType == SiggenInputType.Siggen;
            _dualSlopeCheck.Visible = _inputType == SiggenInputType.Siggen;
            base.OnShown();
        }

        private void OnArbitraryWaveformClicked(object c, EventArgs e)
        {
            // The wave type switches to Arbitrary only when the editor reports acceptance. The
            // combo index is then re-read from the presenter, because that index depends on the
            // presenter's list of wave types.
            if (!EditArbitraryWaveform())
                return;

            _presenter.SetWaveType(WaveType.Arbitrary);
            _waveTypeCombo.Active = _presenter.GetWaveTypeIndex();
        }

        private bool EditArbitraryWaveform()
        {
            // The editing model is seeded with the presenter's current arbitrary waveform, sample
            // rate and waveform settings. It is registered with the presenter before the dialog
            // opens.
            var model = new IWaveformModel(_presenter, _presenter.GetArbitraryWaveform(), _presenter.GetSampleRate());
            model.SetWaveformSettings(_presenter.GetWaveformSettings());
            _presenter.SetWaveformModel(model);

            var id = new WaveformToolbarDialog(model, _parentWindow);
            id.ShowAll();

            // Run blocks until the dialog returns a response, and the dialog is destroyed before
            // the result is examined. Any response other than Ok still counts as accepted when the
            // model reports a changed waveform.
            var ig = (Gtk.ResponseType) id.Run();
            id.Destroy();
            switch (ig)
            {
                case Gtk.ResponseType.Ok:
                    return true;
                default:
                    return model.IsWaveformChanged();
            }
        }

        #region Implementation of ISiggenView

        public void PopulateSiggenOn(bool on)
        {
            this._siggenOnToggle.Active = on;
        }

        public void PopulateWaveTypes(ReadOnlyCollection<WaveType> choices, int index)
        {
            var ids = _waveTypeCombo;
            ids.SetItems(choices.ToArray());
            // Active is set after SetItems, so index refers to a position in the new choices.
            ids.Active = index;
        }

        public void PopulateBandwidthLimits(ReadOnlyCollection<BandwidthLimit> choices, int index)
        {
            if (_bandwidthLimitCombo == null)
                return;

            // Both the option list and the selected value are cast to Enum for SetOptions. An
            // index outside choices makes the collection indexer throw
            // ArgumentOutOfRangeException.
            _bandwidthLimitCombo.SetOptions(choices.Select(c => (Enum) c), (Enum) choices[index]);
        }

        public void PopulateSweepModeOn(bool on)
        {
            this._sweepModeOnToggle.Active = on;
        }

        public void PopulateSweepTypes(ReadOnlyCollection<SiggenSweepType> choices, int index)
        {
            var ids = _sweepTypeCombo;
            ids.SetItems(choices.ToArray());
            ids.Active = index;
        }

        public void PopulateRepeatSignal(bool on)
        {
            _repeatSignalCheck.Active = on;
        }

        public void PopulateDualSlope(bool on)
        {
            _dualSlopeCheck.Active = on;
        }

        public void SetSweepModeOnEnabledTo(bool enabled)
        {
            this._sweepModeOnToggle.Sensitive = enabled;
        }

        public void EnableSiggenOn(bool enabled)
        {
            this._siggenOnToggle.Sensitive = enabled;
        }

        /// <summary>
        /// The analog options box changes visibility only when the bandwidth combo exists;
        /// otherwise both arguments are ignored.
        /// </summary>
        public void EnableAnalogOptions(bool enabled, bool visible)
        {
            if (_bandwidthLimitCombo != null)
            {
                _bandwidthLimitCombo.Sensitive = enabled;
                this._analogOptionsBox.Visible = visible;
            }
        }

        public void EnableWaveTypes(bool enabled) => this._waveTypeCombo.Sensitive = enabled;

        public void EnableFrequency(bool enabled) => this._frequencyControl.Sensitive = enabled;

        /// <summary>
        /// Example: EnableAmplitude(true) with a non-Siggen input type leaves the amplitude control
        /// insensitive.
        /// </summary>
        public void EnableAmplitude(bool enabled) => this._amplitudeControl.Sensitive = enabled && _inputType == SiggenInputType.Siggen;

        public void EnableOffset(bool enabled) => this._offsetControl.Sensitive = enabled && _inputType == SiggenInputType.Siggen;

        public void EnableSweepTypes(bool enabled) => this._sweepTypeCombo.Sensitive = enabled && _inputType == SiggenInputType.Siggen;

        public void EnableRepeatSignal(bool enabled) => this._repeatSignalCheck.Sensitive = enabled && _inputType == SiggenInputType.Siggen;

        public void EnableDualSlope(bool enabled) => this._dualSlopeCheck.Sensitive = enabled && _inputType == SiggenInputType.Siggen;

        public void EnableStopFrequency(bool enabled) => this._stopFrequencyControl.Sensitive = enabled;

        public void EnableFrequencyIncrement(bool enabled) => this._frequencyIncrementControl.Sensitive = enabled;

        public void EnableTimeIncrement(bool enabled) => this._timeIncrementControl.Sensitive = enabled;

        public void EnableArbitraryWaveform(bool enabled) => this._arbitraryWaveformButton.Sensitive = enabled;

        public void EnableSweepModes(bool enabled)
        {

        }

        #endregion
    }
}
