using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ProgressBars
{
    /// <summary>
    /// The progress bars under the properties sheet. Work that takes a while adds an item with
    /// <see cref="Start"/>, moves its progress, and removes it with <see cref="Finish"/>.
    /// </summary>
    public class ProgressBarsViewModel : ViewModelBase
    {
        private readonly ObservableCollection<ProgressBarItemViewModel> _progressBars = new ObservableCollection<ProgressBarItemViewModel>();

        public ProgressBarsViewModel()
        {
            ProgressBars = new ReadOnlyObservableCollection<ProgressBarItemViewModel>(_progressBars);
        }

        public ReadOnlyObservableCollection<ProgressBarItemViewModel> ProgressBars { get; }

        /// <summary>Adds a progress bar and returns it.</summary>
        public ProgressBarItemViewModel Start(string name, int target)
        {
            var item = new ProgressBarItemViewModel(name, target);
            _progressBars.Add(item);
            return item;
        }

        /// <summary>Removes a progress bar.</summary>
        public void Finish(ProgressBarItemViewModel item)
        {
            if (_progressBars.Remove(item))
            {
                item.Dispose();
            }
        }
    }
}
