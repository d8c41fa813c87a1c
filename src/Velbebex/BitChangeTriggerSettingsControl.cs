/*
 * Builds one bit-change trigger panel from a pattern editor and a check button that the caller
 * supplies, and relays both to an IBitChangeTriggerController. Pattern edits arrive through the
 * editor's change handler and go to Controller.StringArgEventHandler. Clicks on the check button
 * go to Controller.IntArgEvent. Controller must be assigned before the user edits the pattern or
 * clicks the button, because both handlers call it without a null check.
 */
using Gtk;

using Velbebex.Common.Controls;
using System;

namespace Velbebex
{

    internal partial class BitChangeTriggerSettingsControl : VBox, IBitChangeTriggerSettingsControl, IPatternObserver
    {
        public BitChangeTriggerSettingsControl(CheckButton trigBitCheck)
        {
            _triggerPatternControl = new PatternEditor();
            // The check button is created by the caller, which places it elsewhere
            // (LogicTriggerSubGui puts it in a tab label); this panel only reads it, sets it and
            // listens to it.
            _triggerBitCheck = trigBitCheck;
            this.PackStart(_triggerPatternControl, false, false, 5);
            _triggerPatternControl.AddChangeHandler(StringArgEventHandler);
            _triggerBitCheck.Clicked += TriggerCheckedChangedHandler;
        }

        private void TriggerCheckedChangedHandler(object sender, EventArgs e)
        {
            Controller.IntArgEvent();
        }

        private void StringArgEventHandler(string s)
        {
            Controller.StringArgEventHandler(s);
        }

        private void IntArgEventHandler(int i)
        {
            Controller.IntArgEvent(i);
        }

        #region IBitBaseTriggerSettingsControl members

        public IBitChangeTriggerController Controller
        {
            get => _controller;
            set => _controller = value;
        }

        #endregion

        #region IBitChangeTriggerSettingsControl members
        public string PatternValueText => _triggerPatternControl.GetPattern();



        public bool IsUsedChecked
        {
            get => _triggerBitCheck.Active;
            private set => _triggerBitCheck.Active = value;
        }

        /// <summary>
        /// Sets the check state from code and does nothing when the state already equals value.
        /// Otherwise Clicked is unsubscribed while Active changes, so the change does not reach
        /// TriggerCheckedChangedHandler. The notify flag alone then decides whether the controller
        /// is told, and it is told once.
        /// </summary>
        public void UsedCheckChanged(bool value, bool notify = true)
        {
            if (IsUsedChecked != value)
            {
                _triggerBitCheck.Clicked -= TriggerCheckedChangedHandler;

                IsUsedChecked = value;
                if (notify)
                {
                    Controller.IntArgEvent();
                }
                _triggerBitCheck.Clicked += TriggerCheckedChangedHandler;
            }

        }

        public int PatternModeSelectedIndex => _triggerPatternControl.PatternModeSelectedIndex;


        public void UpdateEnabledState(bool enabled)
        {
            _triggerPatternControl.UpdateEnabledState(enabled);
        }
        #endregion

        #region IBitControlBase members

        public void Setup(System.Collections.Generic.List<IRowKey> sources, string binaryPattern, PatternType triggerPatternMode, string defaultHexStr)
        {
            _triggerPatternControl.Setup(sources, binaryPattern, triggerPatternMode, defaultHexStr);
        }

        public void SetPattern(string binaryPattern)
        {
            _triggerPatternControl.SetPattern(binaryPattern);
        }

        #endregion

    }
}
