using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>A row of source buttons for the selected view (channels, decoders, …).</summary>
    public abstract class DataSourceToggleViewModelBase : ViewModelBase
    {
        private bool _isContextHelpVisible = true;

        public ObservableCollection<DataSourceToggleItemViewModel> ChannelToggleItems { get; } = new ObservableCollection<DataSourceToggleItemViewModel>();

        public bool IsContextHelpVisible
        {
            get => _isContextHelpVisible;
            set => SetProperty(ref _isContextHelpVisible, value);
        }

        /// <summary>Rebuilds the buttons for the view now selected.</summary>
        public abstract void Refresh();
    }
}
