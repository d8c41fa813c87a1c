using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.Common;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Shows or hides the trigger timestamps on each thumbnail.</summary>
    public class TriggerTimestampVisibilityViewModel : OnOffOptionViewModelBase
    {
        private readonly CaptureSession _session;

        public TriggerTimestampVisibilityViewModel(CaptureSession session)
        {
            _session = session;
        }

        public bool IsTriggerTimestampOn => _session.Navigator.TriggerTimestampVisible;

        public bool IsTriggerTimestampOff => !_session.Navigator.TriggerTimestampVisible;

        /// <summary>The option shows whenever there is a device to time triggers.</summary>
        public bool IsVisible => true;

        public string ToolTipHyperlinkId => "ContextHelp.WaveformBuffer_TriggerTimestamp_Link";

        protected override bool IsOn
        {
            get => _session.Navigator.TriggerTimestampVisible;
            set => _session.Navigator.TriggerTimestampVisible = value;
        }
    }
}
