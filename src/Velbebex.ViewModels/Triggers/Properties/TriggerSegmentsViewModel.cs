/*
 * Exposes the shared trigger settings' segment count as an editable engineering number. Its
 * previous and next commands step the count by one, between 1 and the settings' MaxSegments, and
 * every read and write goes straight through to TriggerSettings.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties
{
    /// <summary>
    /// Rapid capture: the number of triggered segments captured in one go.
    /// </summary>
    public class TriggerSegmentsViewModel : TriggerValueViewModelBase
    {
        public TriggerSegmentsViewModel(TriggerSettings settings = null) : base(settings)
        {
        }

        public EngineeringNumber Segments { get => Value; set => Value = value; }

        public ICommand Previous => DecreaseCommand;

        public ICommand Next => IncreaseCommand;

        /// <summary>
        /// Settings.Segments is an int, so a value entered through Value is rounded before it is
        /// stored, for example 3.6 becomes 4.
        /// </summary>
        protected override double RawValue { get => Settings.Segments; set => Settings.Segments = (int)System.Math.Round(value); }

        protected override double Minimum => 1;

        protected override double Maximum => Settings.MaxSegments;

        protected override double StepSize => 1;

        protected override string Unit => string.Empty;
    }
}
