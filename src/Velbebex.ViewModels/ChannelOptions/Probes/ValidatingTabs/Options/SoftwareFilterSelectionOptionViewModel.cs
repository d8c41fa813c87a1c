/*
 * Offers the two software filter choices and writes the chosen one into the draft. These strings
 * must match the "LowPass" text the cutoff view model tests for.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// The software filter the probe applies: none, or a low-pass filter at the low cutoff frequency.
    /// </summary>
    public class SoftwareFilterSelectionOptionViewModel : ViewModelBase
    {
        private readonly CustomProbeDraft _draft;

        public SoftwareFilterSelectionOptionViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            SoftwareFilters = new ObservableCollection<SoftwareFilterSelectionItemViewModel>(
                new[] { "None", "LowPass" }.Select(f => new SoftwareFilterSelectionItemViewModel(f, () => _draft.SoftwareFilter == f, () => Select(f))));
        }

        public ObservableCollection<SoftwareFilterSelectionItemViewModel> SoftwareFilters { get; }

        private void Select(string filter)
        {
            _draft.SoftwareFilter = filter;
            // Refreshing every item, not only the chosen one, unticks the previous choice.
            // Reselecting the same filter still writes and refreshes.
            foreach (var item in SoftwareFilters) item.Refresh();
        }
    }
}
