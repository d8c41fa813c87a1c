using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.DalDefinitions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The navigator's thumbnails, one per stored buffer, kept in step with the buffer store;
    /// the selected buffer's thumbnail is marked selected.
    /// </summary>
    public class ThumbnailViewerViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private Size _thumbnailMatrixDimensions;
        private int _xOffset;

        public ThumbnailViewerViewModel(CaptureSession session)
        {
            _session = session;
            RatioChangeRequest = new RelayCommand(o =>
            {
                if (o is double ratio) RatioChangeRequested?.Invoke(this, ratio);
            });
            _session.Buffers.Changed += OnBuffersChanged;
            _session.Engine.RunningChanged += OnRunningChanged;
            _session.Navigator.Changed += OnNavigatorChanged;
            Sync();
        }

        /// <summary>Raised when the view asks for its viewport's height ratio to change.</summary>
        public event EventHandler<double> RatioChangeRequested;

        public ObservableCollection<WaveformNavigatorThumbnailViewModel> Buffers { get; } = new ObservableCollection<WaveformNavigatorThumbnailViewModel>();

        public int TotalBufferNumber => Buffers.Count;

        public int SelectedBufferIndex => _session.Buffers.SelectedIndex;

        public bool IsRunning => _session.Engine.IsRunning;

        public ThumbnailSize ThumbnailSizeName =>
            Enum.TryParse(_session.Navigator.ThumbnailSize, out ThumbnailSize size) ? size : ThumbnailSize.Medium;

        public Size ThumbnailMatrixDimensions
        {
            get => _thumbnailMatrixDimensions;
            set => SetProperty(ref _thumbnailMatrixDimensions, value);
        }

        public int XOffset
        {
            get => _xOffset;
            set => SetProperty(ref _xOffset, value);
        }

        /// <summary>Takes the wanted height ratio (double).</summary>
        public ICommand RatioChangeRequest { get; }

        private void OnBuffersChanged(object sender, EventArgs e) => UiThread.Run(Sync);

        private void OnRunningChanged(object sender, EventArgs e) => UiThread.Run(() =>
        {
            if (!IsDisposed) RaisePropertyChanged(nameof(IsRunning));
        });

        private void OnNavigatorChanged(object sender, EventArgs e) => UiThread.Run(() =>
        {
            if (IsDisposed) return;
            RaisePropertyChanged(nameof(ThumbnailSizeName));
            foreach (var t in Buffers) t.RefreshVisibility();
            Sync();
        });

        /// <summary>Brings the thumbnails in line with the store: drops the gone, adds the new, marks the selected.</summary>
        private void Sync()
        {
            if (IsDisposed) return;
            var buffers = _session.Buffers.ToList();
            var keep = new HashSet<CaptureBuffer>(buffers);
            for (int i = Buffers.Count - 1; i >= 0; i--)
            {
                if (!keep.Contains(Buffers[i].Buffer))
                {
                    var gone = Buffers[i];
                    Buffers.RemoveAt(i);
                    gone.Dispose();
                }
            }

            var present = new HashSet<CaptureBuffer>(Buffers.Select(t => t.Buffer));
            foreach (var b in buffers.Where(b => !present.Contains(b)))
            {
                Buffers.Add(new WaveformNavigatorThumbnailViewModel(_session, b));
            }

            // The "MaskFailures" filter shows only the buffers a mask test failed on.
            string filter = _session.Navigator.Filter;
            foreach (var t in Buffers)
            {
                t.IsVisible = filter != CaptureBuffer.MaskFailureTag || t.Buffer.Tags.Contains(CaptureBuffer.MaskFailureTag);
            }

            int selected = _session.Buffers.SelectedIndex;
            double? first = buffers.Count > 0 ? buffers[0].TriggerTime : (double?)null;
            for (int i = 0; i < Buffers.Count; i++)
            {
                var t = Buffers[i];
                t.Selected = i == selected;
                t.DeltaFirstTrigger = new Timestamp(t.Buffer.TriggerTime - first.GetValueOrDefault());
                t.DeltaPreviousTrigger = i == 0 ? Timestamp.Invalid : new Timestamp(t.Buffer.TriggerTime - Buffers[i - 1].Buffer.TriggerTime);
            }

            RaisePropertyChanged(nameof(TotalBufferNumber));
            RaisePropertyChanged(nameof(SelectedBufferIndex));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.Buffers.Changed -= OnBuffersChanged;
                _session.Engine.RunningChanged -= OnRunningChanged;
                _session.Navigator.Changed -= OnNavigatorChanged;
            }

            base.Dispose(disposing);
        }
    }
}
