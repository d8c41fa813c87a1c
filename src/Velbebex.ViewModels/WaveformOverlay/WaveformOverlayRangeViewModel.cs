/*
 * Edits the lower and upper buffer numbers of the overlay range kept on the navigator. Every
 * write, typed or stepped, goes through SetLower or SetUpper, which clamp each limit against the
 * other limit and against the stored buffer count. Changes to the buffer store or the navigator
 * re-raise the limits, the range and availability.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.WaveformOverlay
{
    /// <summary>
    /// The range of buffers overlaid on the graph: lower and upper buffer numbers, each within
    /// 1..number of stored buffers and lower ≤ upper, stepped one buffer by the buttons.
    /// </summary>
    public class WaveformOverlayRangeViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private bool _isVisible = true;

        public WaveformOverlayRangeViewModel(CaptureSession session)
        {
            _session = session;
            // Lower steps from the stored value, while upper steps from the clamped Upper. So a
            // stored upper above the buffer count steps from the count instead.
            NextLowerLimit = new RelayCommand(() => SetLower(_session.Navigator.OverlayLower + 1));
            PreviousLowerLimit = new RelayCommand(() => SetLower(_session.Navigator.OverlayLower - 1));
            NextUpperLimit = new RelayCommand(() => SetUpper(Upper + 1));
            PreviousUpperLimit = new RelayCommand(() => SetUpper(Upper - 1));
            _session.Buffers.Changed += OnChanged;
            _session.Navigator.Changed += OnChanged;
        }

        /// <summary>
        /// Never below 1, so an empty store still gives the range 1..1.
        /// </summary>
        private int Count => Math.Max(1, _session.Buffers.Count);

        /// <summary>The upper limit within the stored buffers (the last one until one is chosen).</summary>
        private int Upper => Math.Min(Count, _session.Navigator.OverlayUpper);

        public EngineeringNumber LowerLimit
        {
            get => Engineering.Create(_session.Navigator.OverlayLower, "");
            // Typed values are rounded and then clamped by SetLower; a null entry is ignored.
            set { if (value != null) SetLower((int)Math.Round(value.Value)); }
        }

        public EngineeringNumber UpperLimit
        {
            get => Engineering.Create(Upper, "");
            set { if (value != null) SetUpper((int)Math.Round(value.Value)); }
        }

        /// <summary>
        /// Builds a new range on every read, so it follows the current buffer count; it is raised
        /// on every change.
        /// </summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(Engineering.Create(1, ""), Engineering.Create(Count, ""));

        public ICommand NextLowerLimit { get; }

        public ICommand PreviousLowerLimit { get; }

        public ICommand NextUpperLimit { get; }

        public ICommand PreviousUpperLimit { get; }

        /// <summary>
        /// The overlay needs at least two stored buffers.
        /// </summary>
        public bool IsAvailable => _session.Buffers.Count > 1;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        private void SetLower(int value)
        {
            // Clamps to 1..Upper. For example, with 5 buffers and upper at 4, asking for 6 stores
            // 4 and asking for 0 stores 1.
            _session.Navigator.OverlayLower = Math.Max(1, Math.Min(value, Upper));
        }

        private void SetUpper(int value)
        {
            // Clamps to lower..Count, and the count wins on conflict. With 5 buffers and lower at
            // 3, asking for 2 stores 3 and asking for 9 stores 5; with lower at 7, the count 5 is
            // stored.
            _session.Navigator.OverlayUpper = Math.Min(Count, Math.Max(value, _session.Navigator.OverlayLower));
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // Handed to UiThread.Run; updates that run after dispose are dropped.
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(LowerLimit));
                RaisePropertyChanged(nameof(UpperLimit));
                RaisePropertyChanged(nameof(Range));
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.Buffers.Changed -= OnChanged;
                _session.Navigator.Changed -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
