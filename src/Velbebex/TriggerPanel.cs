/*
 * Exposes write-only properties through which the trigger presenter switches individual trigger
 * controls between sensitive and insensitive.
 */
#region using


#endregion

namespace Velbebex
{
    internal partial class TriggerPanel : Gtk.Frame, ITriggerView
    {
        public bool EnableTriggerOn
        {
            set { this._triggerOn.Sensitive = value; }
        }

        public bool EnableTriggerType
        {
            set { this._triggerType.Sensitive = value; }
        }

        public bool EnableUpDownShots
        {
            set { this._upDownShots.Sensitive = value; }
        }

        public bool EnableExtInThreshold
        {
            set { this._extInThreshold.Sensitive = value; }
        }

        public bool EnableSoftwareTrigger
        {
            set { this._softwareTrigger.Sensitive = value; }
        }

        /// <summary>
        /// The interface's Visible is mapped to the frame's Sensitive, so setting it to false greys
        /// out the whole panel instead of hiding it.
        /// </summary>
        bool ITriggerView.Visible
        {
            set { this.Sensitive = value; }
        }
    }
}
