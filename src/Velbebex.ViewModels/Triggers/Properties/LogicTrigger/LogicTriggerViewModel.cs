/*
 * Assembles the logic trigger section from eight child view models, all on the same
 * TriggerSettings. Because they share it, the source chosen in the included-sources row is the one
 * the threshold-mode, threshold and hysteresis rows read through SelectedLogicSourceItem. Each
 * child decides its own availability. This class only holds the children, reports whether the
 * edited source is analog, and disposes them all along with itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// The logic trigger section: gate, sources, the edited source's condition, and direction.
    /// </summary>
    public class LogicTriggerViewModel : TriggerSettingsViewModelBase
    {
        public LogicTriggerViewModel(TriggerSettings settings = null) : base(settings)
        {
            // Every child gets the base's Settings rather than the settings argument, which
            // defaults to null, so all of them share one object.
            TriggerLogicGateViewModel = new TriggerLogicGateViewModel(Settings);
            IncludedSourcesViewModel = new LogicTriggerIncludedSourcesViewModel(Settings);
            SourcesViewModel = new LogicTriggerSourcesViewModel(Settings);
            ThresholdModeViewModel = new LogicTriggerThresholdModeViewModel(Settings);
            Threshold1ViewModel = new LogicTriggerThreshold1ViewModel(Settings);
            Threshold2ViewModel = new LogicTriggerThreshold2ViewModel(Settings);
            LogicTriggerHysteresisViewModel = new LogicTriggerHysteresisViewModel(Settings);
            LogicTriggerDirectionViewModel = new LogicTriggerDirectionViewModel(Settings);
        }

        public TriggerLogicGateViewModel TriggerLogicGateViewModel { get; }

        public LogicTriggerIncludedSourcesViewModel IncludedSourcesViewModel { get; }

        public LogicTriggerSourcesViewModel SourcesViewModel { get; }

        public LogicTriggerThresholdModeViewModel ThresholdModeViewModel { get; }

        public LogicTriggerThreshold1ViewModel Threshold1ViewModel { get; }

        public LogicTriggerThreshold2ViewModel Threshold2ViewModel { get; }

        public LogicTriggerHysteresisViewModel LogicTriggerHysteresisViewModel { get; }

        public LogicTriggerDirectionViewModel LogicTriggerDirectionViewModel { get; }

        /// <summary>The condition rows show while an analog source is being edited.</summary>
        public bool IsAnalog => Settings.SelectedLogicSourceItem is LogicTriggerSource source && !source.IsDigital;

        protected override void Dispose(bool disposing)
        {
            // Every child created in the constructor is disposed here, so a new child added there
            // needs a matching Dispose call.
            if (disposing)
            {
                TriggerLogicGateViewModel.Dispose();
                IncludedSourcesViewModel.Dispose();
                SourcesViewModel.Dispose();
                ThresholdModeViewModel.Dispose();
                Threshold1ViewModel.Dispose();
                Threshold2ViewModel.Dispose();
                LogicTriggerHysteresisViewModel.Dispose();
                LogicTriggerDirectionViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
