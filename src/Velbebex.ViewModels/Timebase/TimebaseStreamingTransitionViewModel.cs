/*
 * Shows the streaming transition time per division as an engineering number in s/div and steps it
 * through the timebase model's own stepping method. The display follows the model's Changed event
 * rather than the commands.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>The time per division at and above which the capture streams, stepped by the buttons.</summary>
    public class TimebaseStreamingTransitionViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public TimebaseStreamingTransitionViewModel(CaptureSession session)
        {
            _session = session;
            // The commands pass only a direction, +1 or -1, to StepStreamingTransition.
            Increase = new RelayCommand(() => _session.Timebase.StepStreamingTransition(1));
            Decrease = new RelayCommand(() => _session.Timebase.StepStreamingTransition(-1));
            _session.Timebase.Changed += OnChanged;
        }

        public EngineeringNumber SelectedValue => Engineering.Create(_session.Timebase.StreamingTransition, "s/div");

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public string SampleModeToolTipId => "ContextHelp.Timebase_StreamingTransition";

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                // SelectedValue is the only property here that depends on the timebase, so it is
                // the one raised, and only while the view model is not disposed.
                if (!IsDisposed) RaisePropertyChanged(nameof(SelectedValue));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
