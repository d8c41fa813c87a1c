/*
 * Scaling tab that shows either the equation editor or the table editor, chosen by the draft's
 * UseTable flag. The tab's validity follows only the editor that is shown. It is recomputed on any
 * property change of either child, when the mode switches, and once at construction so that it
 * starts correct.
 */
using System.Windows.Input;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// Scaling tab of the custom probe editor: by equation (y = m·x + b) or by table.
    /// </summary>
    public class ProbeScalingViewModel : ValidatingTabViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public ProbeScalingViewModel(CustomProbeDraft draft)
            : base("Probes.TabScaling", "IconsImages.TabIcons_ChannelProbes_alpha_152x72")
        {
            _draft = draft;
            ProbesScalingEquationViewModel = new ProbesScalingEquationViewModel(draft);
            ProbesScalingTableViewModel = new ProbesScalingTableViewModel(draft);
            ShowEquationCommand = new RelayCommand(() => SetTable(false));
            ShowTableCommand = new RelayCommand(() => SetTable(true));
            // Any property change counts, so validity flags raised by the children are never
            // missed.
            ProbesScalingEquationViewModel.PropertyChanged += (s, e) => Validate();
            ProbesScalingTableViewModel.PropertyChanged += (s, e) => Validate();
            Validate();
        }

        public ProbesScalingEquationViewModel ProbesScalingEquationViewModel { get; }

        public ProbesScalingTableViewModel ProbesScalingTableViewModel { get; }

        public ICommand ShowEquationCommand { get; }

        public ICommand ShowTableCommand { get; }

        public bool EquationVisible => !_draft.UseTable;

        public bool TableVisible => _draft.UseTable;

        /// <summary>The tab is valid (Next and Finish allowed) while the shown scaling is.</summary>
        public override bool Validate()
        {
            // For example, an invalid table does not block Next while the equation is shown and
            // valid.
            IsValid = _draft.UseTable ? ProbesScalingTableViewModel.IsTableValid : ProbesScalingEquationViewModel.IsEquationValid;
            return IsValid;
        }

        private void SetTable(bool useTable)
        {
            // Store the mode first: the visibility properties and Validate both read it from the
            // draft.
            _draft.UseTable = useTable;
            RaisePropertiesChanged(nameof(EquationVisible), nameof(TableVisible));
            Validate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The equation child detaches its draft listener when disposed.
                ProbesScalingEquationViewModel.Dispose();
                ProbesScalingTableViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
