using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DemoSignals;
using Velbebex.ViewModels.SignalGenerator;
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
        private SignalGeneratorGroupViewModel _signalGeneratorGroupViewModel;
        private DemoSignalsGroupViewModel _demoSignalsGroupViewModel;
        private bool _signalGeneratorResolved;
        private bool _demoSignalsResolved;

        public ObservableCollection<ChannelOptionsViewModel> ChannelList { get; } = new ObservableCollection<ChannelOptionsViewModel>();

        public ObservableCollection<ViewModelBase> DigitalPortsList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<IVirtualChannelOptionsViewModel> MathsChannelList { get; } = new ObservableCollection<IVirtualChannelOptionsViewModel>();

        public ObservableCollection<IVirtualChannelOptionsViewModel> ReferenceWaveformList { get; } = new ObservableCollection<IVirtualChannelOptionsViewModel>();

        public ObservableCollection<ViewModelBase> SerialDecoderList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> DeepMeasureList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> DigitalGroupsList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> MaskGroupList { get; } = new ObservableCollection<ViewModelBase>();

        public ObservableCollection<ViewModelBase> ActionList { get; } = new ObservableCollection<ViewModelBase>();

        /// <summary>
        /// The signal generator's group, from the container; null when the program has none (or it
        /// cannot be made).
        /// </summary>
        public SignalGeneratorGroupViewModel SignalGeneratorGroupViewModel =>
            Resolve(ref _signalGeneratorGroupViewModel, ref _signalGeneratorResolved);

        /// <summary>The demo signals' group, from the container; null when it cannot be made.</summary>
        public DemoSignalsGroupViewModel DemoSignalsGroupViewModel =>
            Resolve(ref _demoSignalsGroupViewModel, ref _demoSignalsResolved);

        public ToolsPanelViewModel ToolsPanelViewModel { get; } = new ToolsPanelViewModel();

        public ProgressBarsViewModel ProgressBarsViewModel { get; } = new ProgressBarsViewModel();

        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        private static T Resolve<T>(ref T field, ref bool resolved) where T : class
        {
            if (resolved)
            {
                return field;
            }

            resolved = true;
            try
            {
                field = VelbebexIoC.Default.Resolve<T>();
            }
            catch (Exception e)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, $"{typeof(T).Name} not available: {e.Message}", "MainWindow");
            }

            return field;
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
