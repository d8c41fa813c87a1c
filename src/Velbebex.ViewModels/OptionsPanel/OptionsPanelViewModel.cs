using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.Layouts;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of the main window: shows the options of the chosen item (from
    /// <see cref="IOptionsPanelService"/>) with the opacity the layout settings give, and closes
    /// on a click elsewhere.
    /// </summary>
    public class OptionsPanelViewModel : ViewModelBase
    {
        private readonly IOptionsPanelService _service;
        private readonly LayoutPreferences _layout;
        private readonly IDisposable _subscription;
        private ViewModelBase _currentOption;

        public OptionsPanelViewModel() : this(OptionsPanelService.Instance, LayoutPreferences.Instance)
        {
        }

        public OptionsPanelViewModel(IOptionsPanelService service, LayoutPreferences layout)
        {
            _service = service;
            _layout = layout;
            _currentOption = service.CurrentViewModel;
            _subscription = service.CurrentViewModelChanged.Subscribe(vm => CurrentOption = vm);
            _layout.OptionsPanelOpacityChanged += OnOpacityChanged;
            Close = new RelayCommand(() => _service.Close());
        }

        /// <summary>The view model whose options are shown, or null when the panel is closed.</summary>
        public ViewModelBase CurrentOption
        {
            get => _currentOption;
            private set => SetProperty(ref _currentOption, value);
        }

        public double OptionsPanelOpacity => _layout.OptionsPanelOpacity;

        /// <summary>Closes the panel.</summary>
        public ICommand Close { get; }

        private void OnOpacityChanged(double opacity) => RaisePropertyChanged(nameof(OptionsPanelOpacity));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription.Dispose();
                _layout.OptionsPanelOpacityChanged -= OnOpacityChanged;
            }
            base.Dispose(disposing);
        }
    }
}
