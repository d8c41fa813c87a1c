/*
 * RgbLedPopup is an RgbLedSmartView that also serves as an MsoButton. Visible and Enabled store
 * their values in visibleState and enabledState. Their getters are private, so outside code can
 * set these flags but never read them back, and the setters touch no widget.
 */
using System.Drawing;

namespace Velbebex
{
    internal partial class RgbLedPopup : RgbLedSmartView, MsoButton
    {
        public void HidePopup()
        {
        }

        public bool Visible 
        {
            set 
            {
                visibleState = value;
            } 
            private get 
            {
                return visibleState;
            } 
        }

        public bool Enabled 
        {
            set 
            {
                enabledState = value;
            } 
            private get 
            {
                return enabledState;
            } 
        }

        public void SetConfig(RgbLedConfig rgbLedConfig)
        {
        }

        public void ModelUpdate(bool forceUpdate)
        {
        }

        public void SetSelectedColour(Color selectedColour)
        {
        }

        public void SetEnabled(bool enabled)
        {
        }
    }
}
