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
    /// The navigator's thumbnails, kept in step with the buffer store: one per stored buffer that
    /// is in the window the view shows (from <see cref="XOffset"/>, as many as the
    /// <see cref="ThumbnailMatrixDimensions"/> columns by rows hold), each placed at its column and
    /// row; the selected buffer's thumbnail is marked selected.
    /// </summary>
    public class ThumbnailViewerViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private Size _thumbnailMatrixDimensions;
        private int _xOffset;
        private int _total;
        private bool _syncing;
        private bool _resync;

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

        /// <summary>How many buffers the navigator lists (all, or the mask failures only).</summary>
        public int TotalBufferNumber => _total;

        public int SelectedBufferIndex => _session.Buffers.SelectedIndex;

        public bool IsRunning => _session.Engine.IsRunning;

        public ThumbnailSize ThumbnailSizeName =>
            Enum.TryParse(_session.Navigator.ThumbnailSize, out ThumbnailSize size) ? size : ThumbnailSize.Medium;

        public Size ThumbnailMatrixDimensions
        {
            get => _thumbnailMatrixDimensions;
            set
            {
                if (SetProperty(ref _thumbnailMatrixDimensions, value)) Sync();
            }
        }

        public int XOffset
        {
            get => _xOffset;
            set
            {
                if (SetProperty(ref _xOffset, value)) Sync();
            }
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

        /// <summary>
        /// Brings the thumbnails in line with the store. A change of the thumbnails makes the view
        /// scroll, which sets <see cref="XOffset"/> and calls this again: that call only asks for
        /// one more pass once the current one is done.
        /// </summary>
        private void Sync()
        {
            if (IsDisposed) return;
            if (_syncing) { _resync = true; return; }
            _syncing = true;
            do { _resync = false; SyncWindow(); } while (_resync && !IsDisposed);
            _syncing = false;
        }

        /// <summary>
        /// The listed buffers in the window get a thumbnail at their column and row (the view fills
        /// each column top down), the others lose theirs; the selected one is marked.
        /// </summary>
        private void SyncWindow()
        {
            var buffers = _session.Buffers.ToList().ToList();
            // A filter other than "All" lists only the buffers with its mark, e.g. those a mask test failed on.
            string filter = _session.Navigator.Filter;
            var listed = buffers.Where(b => filter == ThumbnailFilterViewModel.All || b.Tags.Contains(filter)).ToList();
            _total = listed.Count;

            int rows = Math.Max(1, _thumbnailMatrixDimensions.Height);
            int capacity = _thumbnailMatrixDimensions.Width > 0 ? _thumbnailMatrixDimensions.Width * rows : 64;
            int offset = Math.Max(0, Math.Min(_xOffset, listed.Count - 1));
            var window = listed.Skip(offset).Take(capacity).ToList();

            var keep = new HashSet<CaptureBuffer>(window);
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
            foreach (var b in window.Where(b => !present.Contains(b)))
            {
                Buffers.Add(new WaveformNavigatorThumbnailViewModel(_session, b));
            }

            int selected = _session.Buffers.SelectedIndex;
            double? first = buffers.Count > 0 ? buffers[0].TriggerTime : (double?)null;
            foreach (var t in Buffers)
            {
                int k = window.IndexOf(t.Buffer);
                int shown = offset + k;
                t.Position = new Point(k / rows, k % rows);
                t.IsVisible = true;
                t.Selected = buffers.IndexOf(t.Buffer) == selected;
                t.DeltaFirstTrigger = new Timestamp(t.Buffer.TriggerTime - first.GetValueOrDefault());
                t.DeltaPreviousTrigger = shown == 0 ? Timestamp.Invalid : new Timestamp(t.Buffer.TriggerTime - listed[shown - 1].TriggerTime);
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
