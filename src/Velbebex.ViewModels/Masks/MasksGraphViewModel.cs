using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Masks;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The editor's graph: the source channel of the latest buffer (in the channel's colour) with
    /// the generated mask, rendered at the size the view reports.
    /// </summary>
    public class MasksGraphViewModel : MasksModelViewModelBase
    {
        private Size _size;
        private IImage _image;

        public MasksGraphViewModel(MasksModel model = null) : base(model)
        {
        }

        /// <summary>Set by the view when it is allocated; the image is rendered again at that size.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                if (SetProperty(ref _size, value))
                {
                    Render();
                }
            }
        }

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>Renders the source waveform and the draft mask.</summary>
        public void Render()
        {
            if (Size.Width <= 0 || Size.Height <= 0)
            {
                return;
            }
            CaptureBuffer buffer = Model.LatestBuffer;
            float[] samples = MasksModel.ChannelSamples(buffer, Model.EditorSource);
            // Drawn in the channel's colour, as on the scope graph.
            int channel = string.IsNullOrEmpty(Model.EditorSource) ? -1 : Model.EditorSource[0] - 'A';
            uint colour = buffer != null && channel >= 0 && channel < buffer.Channels.Length ? buffer.Channels[channel]?.Colour ?? 0x1E5AFF : 0x1E5AFF;
            Image = MaskGraphRenderer.Render(samples, buffer?.SampleInterval ?? 1e-6, buffer?.TriggerIndex ?? 0,
                Model.Draft ?? Model.Editing, Size.Width, Size.Height, colour);
        }

        protected override void OnModelChanged(string propertyName)
        {
            if (propertyName == nameof(MasksModel.Draft) || propertyName == nameof(MasksModel.EditorSource) || propertyName == nameof(MasksModel.Editing))
            {
                Render();
            }
        }
    }
}
