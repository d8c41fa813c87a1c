using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The body of a viewport member (a viewport's content under its header tab): the content
    /// view model, whether it is shown, and whether it fills the screen.
    /// </summary>
    public class MemberBodyViewModel : ViewModelBase
    {
        private readonly RelayCommand _enterFullscreen;
        private readonly RelayCommand _leaveFullscreen;
        private bool _isVisible = true;
        private bool _shouldFullscreen;

        public MemberBodyViewModel(ViewModelBase memberContent)
        {
            MemberContent = memberContent;
            _enterFullscreen = new RelayCommand(() => ShouldFullscreen = true, () => !_shouldFullscreen);
            _leaveFullscreen = new RelayCommand(() => ShouldFullscreen = false, () => _shouldFullscreen);
            EnterFullscreen = _enterFullscreen;
            LeaveFullscreen = _leaveFullscreen;
        }

        /// <summary>The view model the body shows.</summary>
        public ViewModelBase MemberContent { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>Whether the body fills the screen.</summary>
        public bool ShouldFullscreen
        {
            get => _shouldFullscreen;
            set
            {
                if (SetProperty(ref _shouldFullscreen, value))
                {
                    _enterFullscreen.RaiseCanExecuteChanged();
                    _leaveFullscreen.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand EnterFullscreen { get; }

        public ICommand LeaveFullscreen { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MemberContent?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
