/*
 * Builds the horizontal, vertical and phase ruler view models over one shared RulersModel, so all
 * three edit the same rulers. The class keeps no state and handles no events of its own.
 */
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.Rulers.Phase;
using Velbebex.ViewModels.Rulers.Vertical;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The rulers options panel: time rulers, signal rulers per channel and phase rulers.</summary>
    public class RulersOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public RulersOptionsPanelViewModel(RulersModel model)
        {
            HorizontalRulerEnabledViewModel = new HorizontalRulerEnabledViewModel(model);
            VerticalRulersViewModel = new VerticalRulersViewModel(model);
            PhaseRulersViewModel = new PhaseRulersViewModel(model);
        }

        public HorizontalRulerEnabledViewModel HorizontalRulerEnabledViewModel { get; }
        public VerticalRulersViewModel VerticalRulersViewModel { get; }
        public PhaseRulersViewModel PhaseRulersViewModel { get; }
    }
}
