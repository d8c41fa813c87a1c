/*
 * One tile of the wave type picker. It carries a WaveType and builds its title and image resource
 * ids from the enum name. Its Select command passes that wave type to the callback the owning
 * picker gave it.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>One wave type in the demo signals' wave type picker.</summary>
    public class DemoSignalsWaveTypeChoiceViewModel : ViewModelBase
    {
        private bool _isSelected;

        public DemoSignalsWaveTypeChoiceViewModel(WaveType waveType, Action<WaveType> select)
        {
            WaveType = waveType;
            Select = new RelayCommand(() => select(WaveType));
        }

        public WaveType WaveType { get; }

        public string TitleResourceId => "SignalGenerator.WaveType." + WaveType;

        public string ImageResourceId => "IconsImages.SignalGenerator_" + WaveType + "_216x136";

        public bool IsSelected
        {
            get => _isSelected;
            // The tile never sets this itself; whoever owns it does.
            set => SetProperty(ref _isSelected, value);
        }

        public ICommand Select { get; }
    }
}
