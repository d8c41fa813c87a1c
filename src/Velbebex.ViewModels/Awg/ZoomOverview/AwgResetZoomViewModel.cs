/*
 * Passes the model's ResetZoom as the base class's action and exposes the resulting Command as
 * ResetZoom.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>Shows the whole waveform again.</summary>
    public class AwgResetZoomViewModel : AwgCommandViewModelBase
    {
        public AwgResetZoomViewModel(AwgEditorModel model) : base(model, m => m.ResetZoom())
        {
        }

        public ICommand ResetZoom => Command;
    }
}
