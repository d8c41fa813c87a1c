using Velbebex.Interfaces.ViewModels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ProgressBars
{
    /// <summary>
    /// One titled progress bar under the properties sheet: a name (localisation key), a target
    /// and the progress towards it.
    /// </summary>
    public class ProgressBarItemViewModel : ViewModelBase, IProgressItem
    {
        private string _name;
        private int _target;
        private int _progress;

        public ProgressBarItemViewModel(string name, int target)
        {
            _name = name;
            _target = target;
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public int Target
        {
            get => _target;
            set => SetProperty(ref _target, value);
        }

        public int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        /// <summary>Whether the progress has reached the target.</summary>
        public bool IsComplete => _progress >= _target;
    }
}
