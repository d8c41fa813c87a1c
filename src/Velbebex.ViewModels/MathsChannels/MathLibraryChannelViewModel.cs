/*
 * Presents one MathsChannel of the shared MathsModel as a library tile, writing its state back to
 * the channel and to the model. Ticking Active changes the channel and then raises the model's
 * Changed event. Selecting stores the channel as the model's Selected and raises Changed. Selected
 * is never stored on the tile; it is recomputed from the model on each read. Save runs only while
 * the channel is outside the library.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// One maths channel tile of the library panel: tick to show it on the graph, click to select
    /// it (for scale and offset), double-click to edit, Save to move it into the library.
    /// </summary>
    public class MathLibraryChannelViewModel : ViewModelBase
    {
        private readonly MathsModel _model;
        private bool _isEnabled = true;

        public MathLibraryChannelViewModel(MathsModel model, MathsChannel channel, Action<MathsChannel> edit)
        {
            _model = model;
            Channel = channel;
            EditCommand = new RelayCommand(() => edit?.Invoke(Channel));
            // The can-execute check reads Channel.InLibrary on every query, so Save becomes
            // unavailable once the channel is in the library.
            SaveToLibraryCommand = new RelayCommand(() => _model.SaveToLibrary(Channel), () => !Channel.InLibrary);
            SelectMathMathChannelCommand = new RelayCommand(() =>
            {
                // The selection lives on the model, so every tile's Selected can follow it;
                // Changed is raised after the assignment so listeners read the new value.
                _model.Selected = Channel;
                _model.RaiseChanged();
            });
        }

        public MathsChannel Channel { get; }

        public string Name => Channel.Name;

        public bool Active
        {
            get => Channel.Active;
            set
            {
                // Writing the current value returns here, so no PropertyChanged or model Changed
                // is raised for it.
                if (value == Channel.Active) return;
                Channel.Active = value;
                RaisePropertyChanged();
                _model.RaiseChanged();
            }
        }

        /// <summary>
        /// Compares the model's selection with this channel on each read; nothing in this class
        /// raises PropertyChanged for it.
        /// </summary>
        public bool Selected => _model.Selected == Channel;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// These two are always opposites, so each tile appears in exactly one section.
        /// </summary>
        public bool InLibrarySection => Channel.InLibrary;
        public bool InLoadedSection => !Channel.InLibrary;

        public ICommand EditCommand { get; }
        public ICommand SaveToLibraryCommand { get; }
        public ICommand SelectMathMathChannelCommand { get; }
    }
}
