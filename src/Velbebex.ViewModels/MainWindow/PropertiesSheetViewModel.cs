using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ProgressBars;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.VirtualChannels;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The properties sheet on the left of the main window: the channels, digital ports, signal
    /// generator, demo signals, maths channels, reference waveforms, serial decoders, DeepMeasure,
    /// digital groups, masks and actions, with the tools panel and the progress bars below them.
    /// One instance serves the program (resolve it from the container); each area adds and
    /// removes its entries in the lists here, and the sheet follows.
    /// </summary>
    public class PropertiesSheetViewModel : ViewModelBase
    {
        private bool _visible = true;

        public ObservableCollection<ChannelOptionsViewModel> ChannelList { get; } = new ObservableCollection<ChannelOptionsViewModel>();

        public ObservableCollection<ViewModelBase> DigitalPortsList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<IVirtualChannelOptionsViewModel> MathsChannelList { get; } = new ObservableCollection<IVirtualChannelOptionsViewModel>();

        public ObservableCollection<IVirtualChannelOptionsViewModel> ReferenceWaveformList { get; } = new ObservableCollection<IVirtualChannelOptionsViewModel>();

        public ObservableCollection<ViewModelBase> SerialDecoderList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> DeepMeasureList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> DigitalGroupsList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> MaskGroupList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> ActionList { get; } = new ObservableCollection<ViewModelBase>();

        public ToolsPanelViewModel ToolsPanelViewModel { get; } = new ToolsPanelViewModel();

        public ProgressBarsViewModel ProgressBarsViewModel { get; } = new ProgressBarsViewModel();

        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ToolsPanelViewModel.Dispose();
                ProgressBarsViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
