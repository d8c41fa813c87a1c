/*
 * Carries one power warning for a dialog: which ProbePowerState it reports, and whether the user
 * has acknowledged it through the Acknowledge command. Both properties notify on change, so the
 * same instance can be updated in place.
 */
using System.Windows.Input;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>A power warning from the device (supply under-voltage or probe over-current), acknowledged by OK.</summary>
    public class PowerIssuesViewModel : ViewModelBase
    {
        private ProbePowerState _powerState;
        private bool _acknowledged;

        /// <summary>
        /// With no arguments the warning defaults to DeviceUnderVoltage.
        /// </summary>
        public PowerIssuesViewModel() : this(ProbePowerState.DeviceUnderVoltage)
        {
        }

        public PowerIssuesViewModel(ProbePowerState powerState)
        {
            _powerState = powerState;
            // Acknowledging only ever sets the flag to true. The setter is private, so nothing
            // here clears it again.
            Acknowledge = new RelayCommand(() => Acknowledged = true);
        }

        public ProbePowerState PowerState
        {
            get => _powerState;
            set => SetProperty(ref _powerState, value);
        }

        public bool Acknowledged
        {
            get => _acknowledged;
            private set => SetProperty(ref _acknowledged, value);
        }

        public ICommand Acknowledge { get; }
    }
}
