/*
 * Edits the buffer store's maximum buffer count, either by direct entry or through the next and
 * previous step commands. MaxBuffers is re-raised whenever the store reports a change.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>The most buffers the circular store keeps, bounded by its range and stepped 1-2-5.</summary>
    public class MaxBuffersViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public MaxBuffersViewModel(CaptureSession session)
        {
            _session = session;
            NextMaxBuffers = new RelayCommand(() => Step(1));
            PreviousMaxBuffers = new RelayCommand(() => Step(-1));
            _session.Buffers.Changed += OnChanged;
        }

        public EngineeringNumber MaxBuffers
        {
            // Shown as an engineering number with no unit.
            get => Engineering.Create(_session.Buffers.MaxBuffers, "");
            set
            {
                // Entered values are rounded to a whole buffer count, and a null entry is ignored.
                // Math.Round rounds halves to even by default, so 2.5 becomes 2.
                if (value != null) _session.Buffers.MaxBuffers = (int)Math.Round(value.Value);
            }
        }

        /// <summary>
        /// The bounds come from the store's constants and are fixed when the instance is built.
        /// </summary>
        public Range<EngineeringNumber> Range { get; } = new Range<EngineeringNumber>(
            Engineering.Create(BufferStore.MinMaxBuffers, ""), Engineering.Create(BufferStore.MaxMaxBuffers, ""));

        public ICommand NextMaxBuffers { get; }

        public ICommand PreviousMaxBuffers { get; }

        private void Step(int steps)
        {
            // The current count goes through TimebaseCalculator.Step125 with +1 or -1, and the
            // result is rounded back to an int before it is stored.
            _session.Buffers.MaxBuffers = (int)Math.Round(TimebaseCalculator.Step125(_session.Buffers.MaxBuffers, steps));
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                // Handed to UiThread.Run; an update that runs after dispose is dropped.
                if (!IsDisposed) RaisePropertyChanged(nameof(MaxBuffers));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _session.Buffers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
