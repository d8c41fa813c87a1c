/*
 * Switches phase rulers on and off. Its own IsEnabled is always true, because the other phase
 * options depend on PhaseRulersEnabled. Enabled and Disabled are always opposite, and each command
 * sets the model flag and then calls the base's Changed.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>Phase rulers on or off.</summary>
    public class PhaseRulersEnabledOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersEnabledOptionViewModel(RulersModel model) : base(model)
        {
            Enable = new RelayCommand(() => { Model.PhaseRulersEnabled = true; Changed(); });
            Disable = new RelayCommand(() => { Model.PhaseRulersEnabled = false; Changed(); });
        }

        public override bool IsEnabled => true;
        public bool Enabled => Model.PhaseRulersEnabled;
        public bool Disabled => !Model.PhaseRulersEnabled;

        public ICommand Enable { get; }
        public ICommand Disable { get; }
    }
}
