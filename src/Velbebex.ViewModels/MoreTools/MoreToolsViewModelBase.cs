using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// Base of every "more tools" tile: the toolbar buttons (namespace ...MoreTools.Toolbar), the
    /// tiles of the more-tools options panel (...MoreTools.OptionsPanel) and the tools-panel tiles
    /// (...MoreTools.ToolsPanel). The three tiles of one tool share its <see cref="ToolKey"/>, so
    /// they share the favourite state and the open action kept in <see cref="MoreToolsModel"/>.
    /// A derived tile either overrides <see cref="Open"/>, or leaves it to the action that the
    /// tool's area registers with <see cref="MoreToolsModel.RegisterOpenAction"/> under the key.
    /// </summary>
    public abstract class MoreToolsViewModelBase : ViewModelBase
    {
        private static readonly string[] Suffixes = { "ToolsPanelViewModel", "ToolbarViewModel", "ToolViewModel", "ViewModel" };

        /// <summary>Type-name stems whose tool goes by another key.</summary>
        private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
        {
            { "OpenDialog", "OpenFile" },
            { "SaveDialog", "SaveFile" },
            { "ReferenceWaveform", "ReferenceWaveforms" },
            { "ResetConfig", "ResetConfiguration" },
        };

        private readonly RelayCommand _pressButton;
        private bool _isEnabled = true;
        private bool _isBeta;

        protected MoreToolsViewModelBase() : this(null)
        {
        }

        /// <param name="toolKey">The tool's key; null takes it from the type name, for example
        /// "Measurements" from MeasurementsToolbarViewModel.</param>
        protected MoreToolsViewModelBase(string toolKey)
        {
            ToolKey = toolKey ?? KeyFromTypeName(GetType().Name);
            Model = MoreToolsModel.Instance;
            _pressButton = new RelayCommand(Open, () => IsEnabled && CanOpen());
            PressButton = _pressButton;
            PressFavourite = new RelayCommand(() => IsFavourite = !IsFavourite, () => IsEnabled);
            Model.FavouritesChanged += OnFavouritesChanged;
            Model.OpenActionsChanged += OnOpenActionsChanged;
        }

        /// <summary>The key that names the tool.</summary>
        public string ToolKey { get; }

        /// <summary>Opens the tool.</summary>
        public ICommand PressButton { get; }

        /// <summary>Toggles <see cref="IsFavourite"/>.</summary>
        public ICommand PressFavourite { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (SetProperty(ref _isEnabled, value))
                {
                    _pressButton.RaiseCanExecuteChanged();
                    ((RelayCommand)PressFavourite).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Whether the tile shows the beta badge.</summary>
        public bool IsBeta
        {
            get => _isBeta;
            set => SetProperty(ref _isBeta, value);
        }

        /// <summary>Whether the tool is a favourite, shown on the toolbar and in the tools panel.</summary>
        public bool IsFavourite
        {
            get => Model.IsFavourite(ToolKey);
            set => Model.SetFavourite(ToolKey, value);
        }

        protected MoreToolsModel Model { get; }

        /// <summary>Opens the tool; by default runs the open action registered for the key.</summary>
        protected virtual void Open()
        {
            Model.TryOpen(ToolKey);
        }

        /// <summary>Whether the tool can open now; by default whether an open action is registered.</summary>
        protected virtual bool CanOpen()
        {
            return Model.CanOpen(ToolKey);
        }

        /// <summary>Call when what <see cref="CanOpen"/> returns has changed.</summary>
        protected void RaiseCanOpenChanged()
        {
            _pressButton.RaiseCanExecuteChanged();
        }

        /// <summary>The tool key for a tile type name, e.g. "Rulers" for RulersToolsPanelViewModel.</summary>
        public static string KeyFromTypeName(string typeName)
        {
            var stem = typeName;
            foreach (var suffix in Suffixes)
            {
                if (stem.EndsWith(suffix, StringComparison.Ordinal) && stem.Length > suffix.Length)
                {
                    stem = stem.Substring(0, stem.Length - suffix.Length);
                    break;
                }
            }

            return Aliases.TryGetValue(stem, out var alias) ? alias : stem;
        }

        private void OnFavouritesChanged()
        {
            RaisePropertyChanged(nameof(IsFavourite));
        }

        private void OnOpenActionsChanged()
        {
            _pressButton.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.FavouritesChanged -= OnFavouritesChanged;
                Model.OpenActionsChanged -= OnOpenActionsChanged;
            }
            base.Dispose(disposing);
        }
    }
}
