/*
 * Lists the signal ruler rows, one per ruler pair in the model's SignalRulers at construction
 * time. Disposing this view model disposes every row, so each row detaches from its pair.
 */
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Vertical
{
    /// <summary>The signal rulers: one row per channel.</summary>
    public class VerticalRulersViewModel : ViewModelBase
    {
        private readonly SynchronizedCollection<VerticalRulerItemViewModel> _rulers;

        public VerticalRulersViewModel(RulersModel model)
        {
            // Each row is created here and owned by this view model.
            _rulers = new SynchronizedCollection<VerticalRulerItemViewModel>(model.SignalRulers.Select(r => new VerticalRulerItemViewModel(r)));
        }

        public ISynchronizedCollection<VerticalRulerItemViewModel> Rulers => _rulers;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (var r in _rulers) r.Dispose();
            base.Dispose(disposing);
        }
    }
}
