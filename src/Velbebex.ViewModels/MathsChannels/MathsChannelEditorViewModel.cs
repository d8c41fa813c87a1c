using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// The maths channel wizard (a tabbed lightbox) on the model's edited channel: the formula tab,
    /// then the details tab (name, colour, unit, range); Finish adds or replaces the channel and shows it.
    /// </summary>
    public class MathsChannelEditorViewModel : TabbedLightboxViewModel
    {
        private readonly MathsModel _model;

        public MathsChannelEditorViewModel(MathsModel model)
            : base(model.EditingOriginal == null ? "MathsChannels.AddChannel" : "MathsChannels.EditChannel",
                new MathsChannelFormulaViewModel(model), new MathsChannelDetailsViewModel(model))
        {
            _model = model;
        }

        protected override void OnFinished() => _model.CommitEditing();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var tab in ViewModels) tab.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
