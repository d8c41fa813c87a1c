using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The header tab of a viewport member: its name and icon, and the commands that select it,
    /// tear it off into a floating panel, dock it back and close it. The body it heads goes with
    /// it: closing hides the body as well.
    /// </summary>
    public class MemberHeaderViewModel : ViewModelBase
    {
        private readonly RelayCommand _tear;
        private readonly RelayCommand _dock;
        private readonly RelayCommand _close;
        private string _name;
        private string _headerIconResourceId = string.Empty;
        private Color? _headerIconOverrideColor;
        private bool _isHeaderIconVisible;
        private bool _isVisible = true;
        private bool _isByTypeSelected;
        private bool _isVisuallySelected;
        private bool _isFloating;
        private bool _canTear = true;
        private bool _canClose = true;

        public MemberHeaderViewModel(MemberBodyViewModel body, string name = null)
        {
            Body = body ?? throw new ArgumentNullException(nameof(body));
            _name = name;
            _tear = new RelayCommand(() => IsFloating = true, () => _canTear && !_isFloating);
            _dock = new RelayCommand(() => IsFloating = false, () => _isFloating);
            _close = new RelayCommand(Close, () => _canClose);
            TearCommand = _tear;
            DockCommand = _dock;
            CloseCommand = _close;
            SelectCommand = new RelayCommand(Select);
        }

        /// <summary>Raised when the member is selected.</summary>
        public event EventHandler Selected;

        /// <summary>Raised when the member is closed.</summary>
        public event EventHandler Closed;

        /// <summary>Tells the member apart from the others.</summary>
        public Guid MemberId { get; } = Guid.NewGuid();

        public MemberBodyViewModel Body { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>The header icon's resource id; empty (never null) when the member has no icon.</summary>
        public string HeaderIconResourceId
        {
            get => _headerIconResourceId;
            set => SetProperty(ref _headerIconResourceId, value ?? string.Empty);
        }

        /// <summary>The colour the header icon is drawn in, or null for the theme's.</summary>
        public Color? HeaderIconOverrideColor
        {
            get => _headerIconOverrideColor;
            set => SetProperty(ref _headerIconOverrideColor, value);
        }

        public bool IsHeaderIconVisible
        {
            get => _isHeaderIconVisible;
            set => SetProperty(ref _isHeaderIconVisible, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    Body.IsVisible = value;
                }
            }
        }

        /// <summary>Whether this member is the selected one of its kind.</summary>
        public bool IsByTypeSelected
        {
            get => _isByTypeSelected;
            set => SetProperty(ref _isByTypeSelected, value);
        }

        /// <summary>Whether the header shows the selection caret.</summary>
        public bool IsVisuallySelected
        {
            get => _isVisuallySelected;
            set => SetProperty(ref _isVisuallySelected, value);
        }

        /// <summary>Whether the member is torn off into a floating panel.</summary>
        public bool IsFloating
        {
            get => _isFloating;
            set
            {
                if (SetProperty(ref _isFloating, value))
                {
                    _tear.RaiseCanExecuteChanged();
                    _dock.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Whether the member may be torn off.</summary>
        public bool CanTear
        {
            get => _canTear;
            set
            {
                if (SetProperty(ref _canTear, value))
                {
                    _tear.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Whether the member may be closed.</summary>
        public bool CanClose
        {
            get => _canClose;
            set
            {
                if (SetProperty(ref _canClose, value))
                {
                    _close.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand TearCommand { get; }

        public ICommand DockCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand SelectCommand { get; }

        protected virtual void Select()
        {
            IsByTypeSelected = true;
            IsVisuallySelected = true;
            Selected?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Close()
        {
            Body.ShouldFullscreen = false;
            IsFloating = false;
            IsVisible = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
