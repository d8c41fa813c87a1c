/*
 * DevicePopup is a DigitalIoSmartView that also serves as an MsoButton. Visible and Enabled keep
 * their values in the visibleState and enabledState fields, and DeviceModel exposes deviceModel
 * through a private setter.
 */
namespace Velbebex
{
    internal partial class DevicePopup : DigitalIoSmartView, MsoButton
    {
        public void HidePopup()
        {
        }

        /// <summary>
        /// The getter is private, so callers can set the flag but only this class reads it; the
        /// setter touches no widget.
        /// </summary>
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

        public void SetModel(ChannelLayout deviceModel)
        {
        }

        public void ModelUpdate(bool forceRepopulation)
        {
        }

        public ChannelLayout DeviceModel 
        {
            get 
            {
                return deviceModel; 
            }
            private set 
            {
                deviceModel = value; 
            }
        }
    }
}
