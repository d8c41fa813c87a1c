/*
 * Keeps a small rendered image of the whole waveform for the zoom overview. The view supplies
 * Size. The image is redrawn whenever Size changes or the model raises Changed, using the model's
 * samples, MaxVolts and zoom bounds. Until both width and height are positive, Render does nothing
 * and Image keeps its last value, which is null at first.
 */
using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>The whole waveform, small, with the zoomed part shaded.</summary>
    public class AwgZoomOverviewGraphViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;
        private Size _size;
        private IImage _image;

        public AwgZoomOverviewGraphViewModel(AwgEditorModel model)
        {
            _model = model;
            _model.Changed += OnChanged;
        }

        public Size Size
        {
            get => _size;
            set
            {
                // SetProperty reports no change for an equal size, so setting the same size again
                // does not redraw.
                if (SetProperty(ref _size, value)) Render();
            }
        }

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        private void Render()
        {
            // Example: a size of 0 by 120 skips rendering and leaves the previous image in place.
            if (_size.Width <= 0 || _size.Height <= 0) return;
            // Each call builds a new image. ZoomStart and ZoomEnd are passed alongside the full
            // sample set so the zoomed part can be marked.
            Image = AwgRenderer.Render(_model.Samples, _model.MaxVolts, _size.Width, _size.Height, 0, 1, _model.ZoomStart, _model.ZoomEnd);
        }

        /// <summary>
        /// Redraws on every model change, whatever property changed.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => Render();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
