using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.GuidedFlow
{
    /// <summary>
    /// One tab (step) of a tabbed lightbox or a tabbed options panel: its icon and label, whether
    /// what it holds is valid (the flow only moves on from a valid tab) and whether the step is
    /// done.
    /// </summary>
    public abstract class ValidatingTabViewModelBase : ViewModelBase
    {
        private string _tabIconResourceId;
        private string _tabLabelResourceId;
        private bool _isValid = true;
        private bool _stepCompleted;

        protected ValidatingTabViewModelBase(string tabLabelResourceId = null, string tabIconResourceId = null)
        {
            _tabLabelResourceId = tabLabelResourceId;
            _tabIconResourceId = tabIconResourceId;
        }

        /// <summary>The resource name of the tab's icon; empty (no icon) when the tab has none.</summary>
        public string TabIconResourceId
        {
            get => _tabIconResourceId ?? string.Empty;
            set => SetProperty(ref _tabIconResourceId, value);
        }

        /// <summary>The localisation key of the tab's label.</summary>
        public string TabLabelResourceId
        {
            get => _tabLabelResourceId;
            set => SetProperty(ref _tabLabelResourceId, value);
        }

        /// <summary>Whether what the tab holds is valid.</summary>
        public bool IsValid
        {
            get => _isValid;
            protected set => SetProperty(ref _isValid, value);
        }

        /// <summary>Whether the step is done.</summary>
        public bool StepCompleted
        {
            get => _stepCompleted;
            set => SetProperty(ref _stepCompleted, value);
        }

        /// <summary>Checks the tab's content, sets <see cref="IsValid"/> and returns it.</summary>
        public virtual bool Validate() => IsValid;

        /// <summary>Called when the tab becomes the selected one.</summary>
        public virtual void OnSelected()
        {
        }

        /// <summary>Called when the flow leaves the tab forwards; marks the step done.</summary>
        public virtual void OnCompleted()
        {
            StepCompleted = true;
        }
    }
}
