using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Scaling tab of the custom probe editor: by equation (y = m·x + b) or by table.
    /// </summary>
    public class ProbeScalingViewModel : ViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeScalingViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            ProbesScalingEquationViewModel = new ProbesScalingEquationViewModel(draft);
            ProbesScalingTableViewModel = new ProbesScalingTableViewModel(draft);
            ShowEquationCommand = new RelayCommand(() => SetTable(false));
            ShowTableCommand = new RelayCommand(() => SetTable(true));
            ProbesScalingEquationViewModel.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(IsValid));
            ProbesScalingTableViewModel.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(IsValid));
        }

        public ProbesScalingEquationViewModel ProbesScalingEquationViewModel { get; }

        public ProbesScalingTableViewModel ProbesScalingTableViewModel { get; }

        public ICommand ShowEquationCommand { get; }

        public ICommand ShowTableCommand { get; }

        public bool EquationVisible => !_draft.UseTable;

        public bool TableVisible => _draft.UseTable;

        /// <summary>Next and Finish are allowed while the shown scaling is valid.</summary>
        public bool IsValid => _draft.UseTable ? ProbesScalingTableViewModel.IsTableValid : ProbesScalingEquationViewModel.IsEquationValid;

        private void SetTable(bool useTable)
        {
            _draft.UseTable = useTable;
            RaisePropertiesChanged(nameof(EquationVisible), nameof(TableVisible), nameof(IsValid));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ProbesScalingEquationViewModel.Dispose();
                ProbesScalingTableViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
