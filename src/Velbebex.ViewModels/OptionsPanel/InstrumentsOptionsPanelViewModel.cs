/*
 * Builds a fixed list of two instrument tiles over the same capture session; the list is created
 * once and never changes.
 */
using System.Collections.Generic;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Instruments;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The instruments panel: a tile per instrument (scope, spectrum).</summary>
    public class InstrumentsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public InstrumentsOptionsPanelViewModel(CaptureSession session)
        {
            // The array order, scope then spectrum, is the order the list exposes.
            Instruments = new[]
            {
                new InstrumentsSelectionItemViewModel(session, InstrumentKind.Scope),
                new InstrumentsSelectionItemViewModel(session, InstrumentKind.Spectrum)
            };
        }

        public IReadOnlyList<InstrumentsSelectionItemViewModel> Instruments { get; }
    }
}
