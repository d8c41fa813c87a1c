/*
 * Builds a tabbed trigger view with one page per source, plus radio items that choose the logic
 * operation, and reports selections to an ILogicTriggerController. Each tab label holds the source
 * name and a "used" check button. Check buttons are kept in _sourceChecks keyed by source number,
 * with the logic analyser page using key 8, so SetSourceIsTested can update them later.
 */
using Gtk;
using Velbebex.GarraRio.DeviceConfiguration.Adapters.TriggerAdapters;
using System;
using Velbebex.GarraRio.Properties;

namespace Velbebex
{
    internal partial class LogicTriggerSubGui : VBox, ILogicTriggerSubGui
    {
        /// <summary>
        /// Each radio item's Tag holds its SimpleLogicOperation. Only the item that becomes active
        /// reports, so one change gives one controller call.
        /// </summary>
        private void LogicOperationCheckedChanged(object sender, EventArgs e)
        {
            RadioBoxItem rb = sender as RadioBoxItem;
            if (rb == null)
            {
                return;
            }

            if (!rb.Active)
            {
                return;
            }

            Controller.IntArgEvent((SimpleLogicOperation)rb.Tag);
        }

        #region ILogicTriggerSubGui Members

        public ILogicTriggerController Controller
        {
            get => _controller;
            set => _controller = value;
        }

        public void HookupEvents()
        {
            _rbSimpleLogic.ForEach(r => r.Toggled += LogicOperationCheckedChanged);
        }

        /// <summary>
        /// Dictionary.Add throws if the source number was already added, so ClearTabs must run
        /// before pages are rebuilt. The source number is stored in the check button's Name and
        /// parsed back in ChkSourceClickedHandler.
        /// </summary>
        public IChannelTriggerSettingsControl CreateSourceSettingsPage(int source, string sourceName, bool isInputChannel)
        {
            var chk = new CheckButton(Resources.TriggerSourceUsed) {Name = source.ToString()};
            _sourceChecks.Add(source, chk);
            chk.Clicked += ChkSourceClickedHandler;
            var patamsPanel = new ChannelTriggerSettingsControl(source, isInputChannel);
            var page = new HBox(false, 30);
            page.Add(new Label(sourceName));
            page.Add(chk);
            _tabControl.AppendPage(patamsPanel, page);
            page.ShowAll();
            _tabControl.ShowAll();
            return patamsPanel;
        }

        private void ChkSourceClickedHandler(object sender, EventArgs e)
        {
            if (!(sender is CheckButton chk))
            {
                return;
            }
            Controller.IntArgEvent(Convert.ToInt32(chk.Name), chk.Active);
        }

        /// <summary>
        /// This check button is not wired to ChkSourceClickedHandler here.
        /// BitChangeTriggerSettingsControl subscribes to it and reports clicks through its own
        /// controller.
        /// </summary>
        public IBitChangeTriggerSettingsControl CreateLogicAnalyserSourceSettingsPage(IModelProvider modelProvider)
        {
            var chk = new CheckButton(Resources.TriggerSourceUsed);
            _sourceChecks.Add(8, chk);
            var patamsPanel = new BitChangeTriggerSettingsControl(chk);
            var page = new HBox(false, 30);
            page.Add(new Label(Resources.DigitalSourceHeader));
            page.Add(chk);
            _tabControl.AppendPage(patamsPanel, page);
            page.ShowAll();
            _tabControl.ShowAll();
            return patamsPanel;
        }

        /// <summary>
        /// Each item whose Tag matches becomes active and the others become inactive. With events
        /// hooked, the resulting Toggled reaches LogicOperationCheckedChanged.
        /// </summary>
        public void SetLogicOperation(SimpleLogicOperation logicOperation)
        {
            _rbSimpleLogic.ForEach(c => c.Active = (logicOperation == (SimpleLogicOperation)c.Tag));
        }

        public void SetSourceIsTested(int source, bool isUsed, bool isAvailable)
        {
            // Sources without a registered check button are ignored. Changing Active can raise
            // Clicked, which ChkSourceClickedHandler forwards to the controller.
            if (_sourceChecks.TryGetValue(source, out CheckButton chk))
            {
                ((ToggleButton)chk).Active = isUsed;
                ((Widget)chk).Sensitive = isAvailable;
            }
        }

        public bool Enabled
        {
            get => _enabledInternal;
            set => _enabledInternal = value;
        }

        #endregion

        public void ClearTabs()
        {
            _sourceChecks.Clear();
            // Always removes page 0 until none remain, because the indexes shift after each
            // removal.
            while (_tabControl.NPages > 0)
            {
                _tabControl.RemovePage(0);
            }
        }

        /// <summary>
        /// Does nothing until a controller is assigned.
        /// </summary>
        public void CreateSourceControllers()
        {
            if (Controller == null)
            {
                return;
            }

            Controller.IntArgEvent();
        }

    }
}
