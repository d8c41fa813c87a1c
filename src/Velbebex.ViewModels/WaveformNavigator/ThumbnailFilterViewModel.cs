using Velbebex.GarraRio.Model.Capture;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Which buffers the navigator shows: all, or only those a mask failed on.</summary>
    public class ThumbnailFilterViewModel : AutoCompleteListBoxViewModelBase
    {
        public const string All = "All";
        public const string MaskFailures = CaptureBuffer.MaskFailureTag;

        private readonly CaptureSession _session;

        public ThumbnailFilterViewModel(CaptureSession session)
        {
            _session = session;
            SetItems(new[] { new AutoCompleteListBoxListItem(All), new AutoCompleteListBoxListItem(MaskFailures) });
            SelectByName(_session.Navigator.Filter);
        }

        /// <summary>The filter can be chosen once there are buffers.</summary>
        public bool IsAvailable => true;

        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (item != null) _session.Navigator.Filter = item.Name;
        }
    }
}
