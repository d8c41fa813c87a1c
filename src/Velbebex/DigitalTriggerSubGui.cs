/*
 * Shows a pattern editor above a wrapping notice loaded from resources, and passes pattern edits
 * to an IDigitalTriggerController. Most members delegate straight to the editor. Enabled only
 * stores a flag and leaves the widgets alone, while UpdateEnabledState is the member that changes
 * the editor.
 */
using Gtk;
using System.Collections.Generic;

using Velbebex.Common.Controls;

namespace Velbebex
{

    internal partial class DigitalTriggerSubGui : VBox, IDigitalTriggerSubGui, IPatternObserver
    {
        public DigitalTriggerSubGui()
        {
            _labelCanNotBeSaved = new Gtk.Label();
            _patternControl = new PatternEditor();
            var resources = new System.Resources.ResourceManager(typeof(DigitalTriggerSubGuiResources));

            this.PackStart(_patternControl, false, false, 5);
            _labelCanNotBeSaved.Text = resources.GetString("CannotBeSaved");
            _labelCanNotBeSaved.LineWrap = true;
            this.PackStart(_labelCanNotBeSaved, false, false, 5);
            // The notice text has already been assigned to the label, so the resource set can be
            // released. The change handler is attached last, after the layout is complete.
            resources.ReleaseAllResources();
            _patternControl.AddChangeHandler(this.StringArgEventHandler);
        }

        #region IDigitalTriggerSubGui Members

        public IDigitalTriggerController Controller
        {
            get => _controller;
            set => _controller = value;
        }

        public bool Enabled
        {
            get => _enabledInternal;
            set => _enabledInternal = value;
        }

        public int GridRowsCount => _patternControl.GetPatternSize();


        public int PatternModeSelectedIndex => _patternControl.PatternModeSelectedIndex;

        public void ClearData()
        {
            _patternControl.Reset();
        }

        public void UpdateEnabledState(bool enabled)
        {
            _patternControl.UpdateEnabledState(enabled);
        }

        /// <summary>
        /// Unlike the pattern-change handler, this checks for a missing controller and does nothing
        /// if there is none.
        /// </summary>
        public void CreateSourceControllers()
        {
            if (Controller != null)
            {
                Controller.IntArgEvent();
            }
        }

        public void Setup(List<IRowKey> sources, string binaryPattern, PatternType triggerPatternMode, string defaultHexStr)
        {
            _patternControl.Setup(sources, binaryPattern, triggerPatternMode, defaultHexStr);
        }

        public void SetPattern(string binaryPattern)
        {
            _patternControl.SetPattern(binaryPattern);
        }

        #endregion


        /// <summary>
        /// Runs for each pattern edit from the editor and needs Controller to be set.
        /// </summary>
        private void StringArgEventHandler(string s)
        {
            Controller.StringArgEventHandler(s);
        }

        private void IntArgEventHandler(int i)
        {
            Controller.IntArgEvent(i);
        }
    }
}
