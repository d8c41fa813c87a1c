/*
 * Displays a trigger timestamp and delta time in two value labels, showing each caption only when
 * its value is non-empty. PropertiesVisible is a stored flag that has no effect on the labels
 * here.
 */
using Gtk;

namespace Velbebex
{
    internal class TriggerInfoPanel : TriggerInfoBase
    {
        private Label valueLabel0 = null;
        private Label timestampLabel = null;
        private Label valueLabel1 = null;
        private Label deltaTimeLabel = null;
        private bool propertiesVisible;

        public void SetTriggerTimeStamp(string triggerTimestamp, string triggerDeltaTime)
        {
            if (valueLabel0.Text != triggerTimestamp)
            {
                valueLabel0.Text = triggerTimestamp;
            }
            // Hide or Show runs on every call, even when the text did not change, so the caption's
            // visibility follows the latest input.
            if (string.IsNullOrEmpty(triggerTimestamp)) { timestampLabel.Hide(); } else { timestampLabel.Show(); }
            if (valueLabel1.Text != triggerDeltaTime)
            {
                valueLabel1.Text = triggerDeltaTime;
            }
            // Same rule for the delta time: empty or null hides only its caption, and the value
            // label itself is never hidden here.
            if (string.IsNullOrEmpty(triggerDeltaTime))
            {
                deltaTimeLabel.Hide();
            }
            else
            {
                deltaTimeLabel.Show();
            }
        }
        public bool PropertiesVisible
        {
            set
            {
                propertiesVisible = value;
            }
            get
            {
                return propertiesVisible;
            }
        }
    }
}
