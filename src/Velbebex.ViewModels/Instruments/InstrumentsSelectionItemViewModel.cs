/*
 * Presents one instrument choice tied to the capture session's timebase. Running Select writes
 * this tile's instrument into the timebase. Every Changed event from the timebase re-raises
 * IsSelected, so all tiles built on the same session refresh together.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Instruments
{
    /// <summary>One instrument tile (Scope or Spectrum); selecting it switches the instrument.</summary>
    public class InstrumentsSelectionItemViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public InstrumentsSelectionItemViewModel(CaptureSession session, InstrumentKind instrument)
        {
            _session = session;
            Instrument = instrument;
            // Every tile of the session writes to the same timebase, so choosing one tile raises
            // Changed, and every subscribed tile re-reads its IsSelected.
            Select = new RelayCommand(() => _session.Timebase.Instrument = Instrument);
            _session.Timebase.Changed += OnChanged;
        }

        public InstrumentKind Instrument { get; }

        public bool IsSelected => _session.Timebase.Instrument == Instrument;

        public bool IsBeta => false;

        public ICommand Select { get; }

        private void OnChanged(object sender, EventArgs e)
        {
            // The notification is queued through UiThread.Run, so the tile may be disposed by the
            // time it runs; the check skips the raise in that case.
            UiThread.Run(() =>
            {
                if (!IsDisposed) RaisePropertyChanged(nameof(IsSelected));
            });
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the timebase from referencing this tile and calling it after
            // disposal.
            if (disposing) _session.Timebase.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
