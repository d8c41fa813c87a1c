/*
 * Represents one stored buffer as a navigator thumbnail. Number and capture time come straight
 * from the buffer; trigger deltas, position, visibility and selection are set by the owner. The
 * picture is rendered each time Size is set to a new value. Selecting the thumbnail finds the
 * buffer's position in the session's buffer list and makes that the selected index. The owner must
 * call RefreshVisibility after the navigator's visibility settings change, because those flags are
 * read live and raise nothing on their own.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.DalDefinitions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// One buffer in the navigator: its number, capture time, trigger timestamps and a picture
    /// rendered from its samples at the thumbnail's size. Clicking it selects the buffer.
    /// </summary>
    public class WaveformNavigatorThumbnailViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        private bool _selected;
        private IImage _image;
        private Point _position;
        private bool _isVisible = true;
        private Size _size;
        /// <summary>
        /// The trigger deltas are set from outside; this class only stores them and raises their
        /// changes.
        /// </summary>
        private Timestamp _deltaFirstTrigger;
        private Timestamp _deltaPreviousTrigger;

        public WaveformNavigatorThumbnailViewModel(CaptureSession session, CaptureBuffer buffer)
        {
            _session = session;
            Buffer = buffer;
            SelectedCommand = new RelayCommand(Select);
        }

        public CaptureBuffer Buffer { get; }

        public int BufferNumber => Buffer.Number;

        public DateTime Timestamp => Buffer.CaptureTime;

        public Timestamp DeltaFirstTrigger
        {
            get => _deltaFirstTrigger;
            set => SetProperty(ref _deltaFirstTrigger, value);
        }

        public Timestamp DeltaPreviousTrigger
        {
            get => _deltaPreviousTrigger;
            set => SetProperty(ref _deltaPreviousTrigger, value);
        }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public ICommand SelectedCommand { get; }

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public Point Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsCaptureTimeVisible => _session.Navigator.CaptureTimeVisible;

        public bool IsTriggerTimestampVisible => _session.Navigator.TriggerTimestampVisible;

        /// <summary>The thumbnail's size; setting it renders the picture at that size.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                // Render runs only when SetProperty returns true, so a size the setter treats as
                // unchanged causes no new render.
                if (!SetProperty(ref _size, value)) return;
                Render();
            }
        }

        public void RefreshVisibility()
        {
            RaisePropertyChanged(nameof(IsCaptureTimeVisible));
            RaisePropertyChanged(nameof(IsTriggerTimestampVisible));
        }

        private void Render()
        {
            // A size below one pixel in either direction renders nothing and keeps the previous
            // image.
            if (_size.Width < 1 || _size.Height < 1) return;
            // The last argument splits the buffer's duration across the renderer's horizontal
            // divisions; with 10 divisions, a 10 ms buffer gives 1 ms each.
            Image = _session.Renderer.Render(Buffer, _size.Width, _size.Height, null, _session.Timebase.Instrument,
                Buffer.Duration / GraphRenderer.HorizontalDivisions);
        }

        private void Select()
        {
            // Takes a snapshot of the buffers and compares them by reference, so a different
            // buffer with equal contents does not match.
            var list = _session.Buffers.ToList();
            int index = -1;
            for (int i = 0; i < list.Count; i++)
            {
                // There is no break, so if the same buffer appeared twice, its last position would
                // win.
                if (ReferenceEquals(list[i], Buffer)) index = i;
            }

            // If the buffer is no longer stored, the selection is left unchanged.
            if (index >= 0) _session.Buffers.SelectedIndex = index;
        }
    }
}
