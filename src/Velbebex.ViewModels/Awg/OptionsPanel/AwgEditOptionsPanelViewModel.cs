/*
 * Groups the edit-mode controls over one model: buffer length, scale, offset, normalise, and the
 * vertical and horizontal flips. The panel only builds and exposes them; each child applies its
 * own change to the model.
 */
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.OptionsPanel.Edit;

namespace Velbebex.ViewModels.Awg.OptionsPanel
{
    /// <summary>Edit mode: number of samples, scale, offset, normalise and flips.</summary>
    public class AwgEditOptionsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Children are created once; the options panel shows this group when Mode is Edit.
        /// </summary>
        public AwgEditOptionsPanelViewModel(AwgEditorModel model)
        {
            AwgNumberOfSamples = new AwgNumberOfSamplesViewModel(model);
            AwgScale = new AwgScaleViewModel(model);
            AwgOffset = new AwgOffsetViewModel(model);
            AwgNormalise = new AwgNormaliseViewModel(model);
            AwgFlipVertical = new AwgFlipVerticalViewModel(model);
            AwgFlipHorizontal = new AwgFlipHorizontalViewModel(model);
        }

        public AwgNumberOfSamplesViewModel AwgNumberOfSamples { get; }

        public AwgScaleViewModel AwgScale { get; }

        public AwgOffsetViewModel AwgOffset { get; }

        public AwgNormaliseViewModel AwgNormalise { get; }

        public AwgFlipVerticalViewModel AwgFlipVertical { get; }

        public AwgFlipHorizontalViewModel AwgFlipHorizontal { get; }
    }
}
