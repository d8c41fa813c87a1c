using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Which buffers the navigator shows: all, or only those a mask or a measurement's limits failed on.</summary>
    public class ThumbnailFilterViewModel : AutoCompleteListBoxViewModelBase
    {
        public const string All = "All";
        public const string MaskFailures = CaptureBuffer.MaskFailureTag;

        private readonly CaptureSession _session;

        public ThumbnailFilterViewModel(CaptureSession session)
        {
            _session = session;
            var items = new List<AutoCompleteListBoxListItem> { new AutoCompleteListBoxListItem(All), new AutoCompleteListBoxListItem(MaskFailures) };
            if (VelbebexIoC.Default.IsRegistered<MeasurementsModel>())
            {
                // A measurement with limits is listed by its name and source; its item stands for its failure tag.
                var measurements = VelbebexIoC.Default.Resolve<MeasurementsModel>();
                items.AddRange(measurements.Measurements.Where(m => m.LowerLimit.HasValue || m.UpperLimit.HasValue).Select(m =>
                    new AutoCompleteListBoxListItem(m.Definition.Name + " (" + measurements.SourceNames.ElementAtOrDefault(m.ChannelIndex) + ")", m.FailureTag)));
            }

            SetItems(items);
            SelectedItem = ItemSource.FirstOrDefault(i => (i.Tag as string ?? i.Name) == _session.Navigator.Filter);
        }

        /// <summary>The filter can be chosen once there are buffers.</summary>
        public bool IsAvailable => true;

        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (item != null) _session.Navigator.Filter = item.Tag as string ?? item.Name;
        }
    }
}
