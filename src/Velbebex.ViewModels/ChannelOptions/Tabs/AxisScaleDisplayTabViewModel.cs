/*
 * Exposes the channel's axis scale and offset as engineering numbers for the view, plus step
 * commands. Scale steps with StepOneTwoFive. Offset is stored as a fraction of the graph and shown
 * in percent.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// Scale (vertical zoom, ×0.01..×1000 in 1-2-5 steps) and offset (±100 % of the graph) of the channel's axis.
    /// </summary>
    public class AxisScaleDisplayTabViewModel : ChannelViewModelBase
    {
        public AxisScaleDisplayTabViewModel(ChannelSettings channel)
            : base(channel)
        {
            ScaleNext = new RelayCommand(() => Channel.AxisScale = ChannelLowPassFilterOptionViewModel.StepOneTwoFive(Channel.AxisScale, +1));
            ScalePrevious = new RelayCommand(() => Channel.AxisScale = ChannelLowPassFilterOptionViewModel.StepOneTwoFive(Channel.AxisScale, -1));
            // Each step moves the stored fraction by 0.01, which Offset shows as 1 %.
            OffsetNext = new RelayCommand(() => Channel.AxisOffset += 0.01);
            OffsetPrevious = new RelayCommand(() => Channel.AxisOffset -= 0.01);
        }

        public EngineeringNumber Scale
        {
            get => ChannelValues.Number(Channel.AxisScale, "");
            set
            {
                // Null input from the editor is ignored; other values are written as given.
                if (value != null) Channel.AxisScale = value.Value;
            }
        }

        public Range<EngineeringNumber> ScaleRange => ChannelValues.Range(0.01, 1000, "");

        /// <summary>Axis offset in percent of the graph height.</summary>
        public EngineeringNumber Offset
        {
            // A stored 0.25 shows as 25 %, and the setter divides by 100 to go back.
            get => ChannelValues.Number(Channel.AxisOffset * 100, "%");
            set
            {
                if (value != null) Channel.AxisOffset = value.Value / 100;
            }
        }

        public Range<EngineeringNumber> OffsetRange => ChannelValues.Range(-100, 100, "%");

        public ICommand ScaleNext { get; }

        public ICommand ScalePrevious { get; }

        public ICommand OffsetNext { get; }

        public ICommand OffsetPrevious { get; }

        /// <summary>
        /// Reads the channel's enabled flag on each get.
        /// </summary>
        public bool IsAvailable => Channel.IsEnabled;
    }
}
