using System;
using System.Diagnostics;
using System.Windows.Input;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The main window: its title (the open file's name), the toolbar tray, the properties sheet,
    /// the options panel and the capture viewports, where the panels sit, the maximised state
    /// (kept between runs) and the lightbox shown over it.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>The capture viewports' view model, which the capture area writes.</summary>
        public const string UtilityViewportGridTypeName = "Velbebex.ViewModels.Viewports.UtilityViewports.UtilityViewportGridViewModel";

        private readonly LayoutPreferences _layout;
        private readonly ApplicationStateModel _state;
        private readonly LightboxModel _lightbox;
        private readonly VelbebexIoC _ioc = VelbebexIoC.Default;

        public MainWindowViewModel()
        {
            _layout = LayoutPreferences.Instance;
            _state = ApplicationStateModel.Instance;
            _lightbox = LightboxModel.Instance;

            ToolbarTray = ResolveOrCreate<ToolbarTrayViewModel>();
            PropertiesSheet = ResolveOrCreate<PropertiesSheetViewModel>();
            OptionsPanel = ResolveOrCreate<OptionsPanelViewModel>();
            UtilityViewportGridViewModel = ResolveByName(UtilityViewportGridTypeName) ?? new EmptyViewportGridViewModel();

            OpenFileCommand = new RelayCommand<string>(OpenFile, path => !string.IsNullOrEmpty(path));

            _layout.PanelsPositionChanged += OnPanelsPositionChanged;
            _layout.PanelsBehaviourChanged += OnPanelsBehaviourChanged;
            _layout.MaximizedChanged += OnMaximizedChanged;
            _state.FilePathChanged += OnFilePathChanged;
            _state.ToolboxBusyChanged += OnToolboxBusyChanged;
        }

        /// <summary>Raised with the path of a file to open (a dropped file, for example), before it opens.</summary>
        public static event Action<string> FileOpenRequested;

        /// <summary>The open file's name, for the window title.</summary>
        public string FileNameTitle => _state.FileName;

        /// <summary>Whether the window is maximised; setting null counts as not maximised.</summary>
        public bool? Maximized
        {
            get => _layout.Maximized;
            set => _layout.Maximized = value == true;
        }

        /// <summary>The lightbox view models as they open (and null as they close).</summary>
        public IObservable<ILightboxViewModel> CurrentLightboxObservable => _lightbox.CurrentLightbox;

        public bool ToolboxCurrentlyBusy => _state.ToolboxBusy;

        public ToolbarTrayViewModel ToolbarTray { get; }

        public PropertiesSheetViewModel PropertiesSheet { get; }

        public OptionsPanelViewModel OptionsPanel { get; }

        /// <summary>The capture viewports.</summary>
        public ViewModelBase UtilityViewportGridViewModel { get; }

        public PanelPosition PanelsPosition => _layout.PanelsPosition;

        public PanelBehaviour OptionsPanelOverGraph => _layout.PanelsBehaviour;

        /// <summary>Opens the file whose path is the parameter.</summary>
        public ICommand OpenFileCommand { get; }

        /// <summary>
        /// Called once the start-up file is open, to show the dialogs that start-up shows (the
        /// start-up hooks registered in <see cref="StartUpDialogs"/>), in order.
        /// </summary>
        public void SetupDialogs()
        {
            foreach (var show in StartUpDialogs.Registered)
            {
                try
                {
                    show();
                }
                catch (Exception e)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Error, "Start-up dialog failed: " + e, "MainWindow");
                }
            }
        }

        private void OpenFile(string path)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, "Open file requested: " + path, "MainWindow");
            FileOpenRequested?.Invoke(path);

            // The same path as a file given on the command line: associated files go to their
            // handler, any other is loaded.
            if (PPS.AssociatedFiles.IsAssociated(path))
            {
                PPS.AssociatedFiles.Open(path);
            }
            else
            {
                Velbebex.GarraRio.Bootstrap.Root().Session.Files.FileLoader.Load(LoadFileSettings.CreateFromProgress(path, true), out _, false);
            }
        }

        private T ResolveOrCreate<T>() where T : class
        {
            return _ioc.Resolve<T>();
        }

        private ViewModelBase ResolveByName(string typeName)
        {
            var type = typeof(MainWindowViewModel).Assembly.GetType(typeName);
            if (type == null)
            {
                return null;
            }

            try
            {
                return _ioc.Resolve(type) as ViewModelBase;
            }
            catch (Exception e)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, $"{type.Name} could not be created: {e}", "MainWindow");
                return null;
            }
        }

        private void OnPanelsPositionChanged(PanelPosition position) => RaisePropertyChanged(nameof(PanelsPosition));

        private void OnPanelsBehaviourChanged(PanelBehaviour behaviour) => RaisePropertyChanged(nameof(OptionsPanelOverGraph));

        private void OnMaximizedChanged(bool maximized) => RaisePropertyChanged(nameof(Maximized));

        private void OnFilePathChanged() => RaisePropertyChanged(nameof(FileNameTitle));

        private void OnToolboxBusyChanged() => RaisePropertyChanged(nameof(ToolboxCurrentlyBusy));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _layout.PanelsPositionChanged -= OnPanelsPositionChanged;
                _layout.PanelsBehaviourChanged -= OnPanelsBehaviourChanged;
                _layout.MaximizedChanged -= OnMaximizedChanged;
                _state.FilePathChanged -= OnFilePathChanged;
                _state.ToolboxBusyChanged -= OnToolboxBusyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
