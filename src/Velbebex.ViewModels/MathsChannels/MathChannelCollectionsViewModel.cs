/*
 * Shows the model's loaded and library maths channels as two tile collections and drives commands
 * on the model's selected channel. Sync reconciles each tile collection with its channel
 * collection; it runs at construction and on every collection change. The model's Changed event
 * refreshes the tiles, the scale and offset bindings and the command states. Scale and offset
 * edits go through SetScale and SetOffset, which clamp, save the library when needed and raise
 * Changed. The handlers subscribed in the constructor are removed in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// The maths library panel: the loaded and the library channels as tiles; create, edit and
    /// delete; scale and offset of the selected channel.
    /// </summary>
    public class MathChannelCollectionsViewModel : ViewModelBase
    {
        private readonly MathsModel _model;
        private readonly RelayCommand _edit;
        private readonly RelayCommand _delete;

        public MathChannelCollectionsViewModel(MathsModel model)
        {
            _model = model;
            // Initial fill; later changes arrive through OnCollectionsChanged.
            Sync(LoadedMathChannels, _model.Loaded);
            Sync(LibraryMathChannels, _model.Library);
            _model.Loaded.CollectionChanged += OnCollectionsChanged;
            _model.Library.CollectionChanged += OnCollectionsChanged;
            _model.Changed += OnModelChanged;
            // When OpenEditor is null, the null-conditional call skips everything, including
            // BeginNew.
            CreateNewMathChannelCommand = new RelayCommand(() => OpenEditor?.Invoke(_model.BeginNew()));
            _edit = new RelayCommand(() => Edit(_model.Selected), () => _model.Selected != null);
            // Both commands need a selection, and built-in channels can't be deleted;
            // OnModelChanged re-queries both commands' states.
            _delete = new RelayCommand(() => _model.Delete(_model.Selected), () => _model.Selected != null && !_model.Selected.BuiltIn);
            // Scale steps double or halve; e.g. 1.5 goes to 3 or to 0.75, capped to ±1000 by
            // SetScale.
            ScaleUpCommand = new RelayCommand(() => SetScale(ScaleValue * 2));
            ScaleDownCommand = new RelayCommand(() => SetScale(ScaleValue / 2));
            // Offset steps by 0.1 either way; SetOffset rounds to 9 decimals, so 0.1 + 0.2 is
            // stored as 0.3 rather than 0.30000000000000004.
            OffsetUpCommand = new RelayCommand(() => SetOffset(OffsetValue + 0.1));
            OffsetDownCommand = new RelayCommand(() => SetOffset(OffsetValue - 0.1));
        }

        /// <summary>Opens the maths channel editor on a channel; set by the start-up code that owns the dialogs.</summary>
        public static Action<MathsChannel> OpenEditor { get; set; }

        public ObservableCollection<MathLibraryChannelViewModel> LoadedMathChannels { get; } = new ObservableCollection<MathLibraryChannelViewModel>();
        public ObservableCollection<MathLibraryChannelViewModel> LibraryMathChannels { get; } = new ObservableCollection<MathLibraryChannelViewModel>();

        public ICommand CreateNewMathChannelCommand { get; }
        public ICommand EditMathChannelCommand => _edit;
        public ICommand DeleteMathChannelCommand => _delete;

        public bool ScaleAndOffsetEnabled => _model.Selected != null;

        /// <summary>
        /// With no selection, scale reads as 1 and offset as 0.
        /// </summary>
        private double ScaleValue => _model.Selected?.Scale ?? 1;
        private double OffsetValue => _model.Selected?.Offset ?? 0;

        public EngineeringNumber Scale
        {
            // Scale is unitless, while the offset carries the channel's effective unit.
            get => new EngineeringNumber(ScaleValue, "");
            set { if (value != null) SetScale(value.Value); }
        }

        public Range<EngineeringNumber> ScaleRange => new Range<EngineeringNumber>(new EngineeringNumber(-1000.0, ""), new EngineeringNumber(1000.0, ""));

        public EngineeringNumber Offset
        {
            get => new EngineeringNumber(OffsetValue, _model.Selected?.EffectiveUnit(_model.ChannelUnit) ?? "");
            set { if (value != null) SetOffset(value.Value); }
        }

        public Range<EngineeringNumber> OffsetRange => new Range<EngineeringNumber>(new EngineeringNumber(-1e6, ""), new EngineeringNumber(1e6, ""));

        public ICommand ScaleUpCommand { get; }
        public ICommand ScaleDownCommand { get; }
        public ICommand OffsetUpCommand { get; }
        public ICommand OffsetDownCommand { get; }

        private void Edit(MathsChannel channel)
        {
            if (channel == null) return;
            OpenEditor?.Invoke(_model.BeginEdit(channel));
        }

        private void SetScale(double value)
        {
            // Does nothing without a selection or for a scale of 0; any other value is clamped to
            // -1000..1000.
            if (_model.Selected == null || value == 0) return;
            _model.Selected.Scale = Math.Max(-1000, Math.Min(1000, value));
            // Library channels are saved at once; loaded-only channels are not.
            if (_model.Selected.InLibrary) _model.SaveLibrary();
            // Raising Changed runs OnModelChanged, which refreshes Scale, Offset and every tile.
            _model.RaiseChanged();
        }

        private void SetOffset(double value)
        {
            if (_model.Selected == null) return;
            // Rounded before clamping, so values stay within ±1e6 with at most 9 decimals.
            _model.Selected.Offset = Math.Max(-1e6, Math.Min(1e6, Math.Round(value, 9)));
            if (_model.Selected.InLibrary) _model.SaveLibrary();
            _model.RaiseChanged();
        }

        private void Sync(ObservableCollection<MathLibraryChannelViewModel> tiles, ObservableCollection<MathsChannel> channels)
        {
            // Removed tiles are collected into a list first because tiles changes inside the loop;
            // each is disposed as it leaves.
            foreach (var gone in tiles.Where(t => !channels.Contains(t.Channel)).ToList())
            {
                tiles.Remove(gone);
                gone.Dispose();
            }

            // Only channels without a tile get one, so repeated syncs never duplicate tiles; new
            // tiles are appended at the end.
            foreach (var c in channels.Where(c => tiles.All(t => t.Channel != c)).ToList())
                tiles.Add(new MathLibraryChannelViewModel(_model, c, Edit));
        }

        private void OnCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Both collections are resynced, whichever one raised the event.
            Sync(LoadedMathChannels, _model.Loaded);
            Sync(LibraryMathChannels, _model.Library);
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            // Every tile is refreshed, since Changed doesn't say which channel changed.
            foreach (var t in LoadedMathChannels.Concat(LibraryMathChannels)) t.Invalidate();
            RaisePropertiesChanged(nameof(ScaleAndOffsetEnabled), nameof(Scale), nameof(Offset));
            _edit.RaiseCanExecuteChanged();
            _delete.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the model's events so the model no longer holds references to this
                // view model.
                _model.Loaded.CollectionChanged -= OnCollectionsChanged;
                _model.Library.CollectionChanged -= OnCollectionsChanged;
                _model.Changed -= OnModelChanged;
            }

            base.Dispose(disposing);
        }
    }
}
