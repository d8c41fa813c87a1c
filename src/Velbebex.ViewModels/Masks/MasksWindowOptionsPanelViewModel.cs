/*
 * Holds the editor's side panel. It owns one MasksChannelOptionsPanelViewModel built on the shared
 * model and exposes it again as generic Content. It also keeps a ShowPanel flag that starts true
 * and notifies on change.
 */
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks.OptionsPanel;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The editor's side panel, which holds the channel options (source, tolerances, generate).
    /// </summary>
    public class MasksWindowOptionsPanelViewModel : MasksModelViewModelBase
    {
        /// <summary>
        /// Starts true, so the panel is shown when the editor opens.
        /// </summary>
        private bool _showPanel = true;

        public MasksWindowOptionsPanelViewModel(MasksModel model = null) : base(model)
        {
            ChannelOptions = new MasksChannelOptionsPanelViewModel(Model);
        }

        public MasksChannelOptionsPanelViewModel ChannelOptions { get; }

        /// <summary>
        /// The same instance as ChannelOptions, typed as ViewModelBase for a view that hosts any
        /// view model.
        /// </summary>
        public ViewModelBase Content => ChannelOptions;

        public bool ShowPanel
        {
            get => _showPanel;
            set => SetProperty(ref _showPanel, value);
        }

        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ChannelOptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
