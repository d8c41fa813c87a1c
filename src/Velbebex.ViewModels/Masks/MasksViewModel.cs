/*
 * Composes the mask editor shown as a lightbox from three parts, the toolbar, the side panel and
 * the graph, all sharing one MasksModel. The editor builds them in its constructor and disposes
 * them in its own Dispose, and leaves model changes to the parts.
 */
using Velbebex.GarraRio.Model.Masks;
using Velbebex.Interfaces.UI;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The mask editor, shown as a lightbox: toolbar, side panel with the channel options, and the graph.
    /// </summary>
    public class MasksViewModel : MasksModelViewModelBase, ILightboxViewModel
    {
        public MasksViewModel(MasksModel model = null) : base(model)
        {
            // The parts receive the base class's Model, so all three work on the same instance.
            MasksToolBar = new MasksToolBarViewModel(Model);
            MasksWindowOptionsPanel = new MasksWindowOptionsPanelViewModel(Model);
            MasksGraph = new MasksGraphViewModel(Model);
        }

        public MasksToolBarViewModel MasksToolBar { get; }

        public MasksWindowOptionsPanelViewModel MasksWindowOptionsPanel { get; }

        public MasksGraphViewModel MasksGraph { get; }

        /// <summary>
        /// Nothing is refreshed at this level; each part observes the model itself.
        /// </summary>
        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MasksToolBar.Dispose();
                MasksWindowOptionsPanel.Dispose();
                MasksGraph.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
