/*
 * Turns phase wrapping on or off in the rulers model. IsWrapEnabled and IsWrapDisabled are always
 * opposite, and each command sets the flag and then calls the base's Changed.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Rulers.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>Wrap: phase values outside one cycle fold back into it.</summary>
    public class PhaseRulersWrapOptionViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersWrapOptionViewModel(RulersModel model) : base(model)
        {
            EnableWrap = new RelayCommand(() => { Model.PhaseWrap = true; Changed(); });
            DisableWrap = new RelayCommand(() => { Model.PhaseWrap = false; Changed(); });
        }

        public bool IsWrapEnabled => Model.PhaseWrap;
        public bool IsWrapDisabled => !Model.PhaseWrap;

        public ICommand EnableWrap { get; }
        public ICommand DisableWrap { get; }
    }
}
