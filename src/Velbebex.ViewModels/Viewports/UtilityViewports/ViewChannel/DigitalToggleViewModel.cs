using System.Collections.Generic;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// Buttons for the digital channels and groups shown in the selected view. The sources come from their own
    /// area through <see cref="SetSources"/>; with none, the row stays hidden.
    /// </summary>
    public class DigitalToggleViewModel : DataSourceToggleViewModelBase
    {
        private readonly Dictionary<string, bool> _shown = new Dictionary<string, bool>();
        private IReadOnlyList<string> _sources = new string[0];

        /// <summary>Sets the names of the sources that can be shown.</summary>
        public void SetSources(IReadOnlyList<string> sources)
        {
            _sources = sources ?? new string[0];
            Refresh();
        }

        /// <summary>Whether the source is shown in the view (on by default).</summary>
        public bool IsShown(string source) => !_shown.TryGetValue(source, out var shown) || shown;

        public override void Refresh()
        {
            ChannelToggleItems.Clear();
            foreach (var source in _sources)
            {
                ChannelToggleItems.Add(new DataSourceToggleItemViewModel(source, IsShown(source), item => _shown[item.Name] = item.Enabled));
            }
        }
    }
}
