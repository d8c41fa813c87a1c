using Velbebex.MVVM.Base;

namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// Base of every view model shown in the options panel of the main window.
    /// </summary>
    public abstract class OptionsPanelViewModelBase : ViewModelBase
    {
        private string _betaFeature;

        /// <summary>
        /// The name of the beta feature this panel belongs to, or null when the panel is not a
        /// beta feature. The panel shows the beta badge when it is set.
        /// </summary>
        public virtual string BetaFeature
        {
            get => _betaFeature;
            protected set => SetProperty(ref _betaFeature, value);
        }

        /// <summary>
        /// Called by the options panel when it stops showing this view model.
        /// </summary>
        public virtual void OnClosed()
        {
        }
    }
}
