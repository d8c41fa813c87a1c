/*
 * Binds the navigator's capture-time visibility flag as an on/off option. The base class drives
 * IsOn, and the two read-only flags expose the same setting for binding. All three are read from
 * the session each time, and this class raises no change for them itself.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.ViewModels.Common;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Shows or hides the capture time on each thumbnail.</summary>
    public class CaptureTimeVisibilityOptionViewModel : OnOffOptionViewModelBase
    {
        private readonly CaptureSession _session;

        public CaptureTimeVisibilityOptionViewModel(CaptureSession session)
        {
            _session = session;
        }

        public bool IsCaptureTimeOn => _session.Navigator.CaptureTimeVisible;

        public bool IsCaptureTimeOff => !_session.Navigator.CaptureTimeVisible;

        public string ToolTipHyperlinkId => "ContextHelp.WaveformBuffer_CaptureTime_Link";

        protected override bool IsOn
        {
            get => _session.Navigator.CaptureTimeVisible;
            set => _session.Navigator.CaptureTimeVisible = value;
        }
    }
}
