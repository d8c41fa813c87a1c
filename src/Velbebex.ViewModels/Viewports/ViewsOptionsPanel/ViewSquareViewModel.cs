/*
 * Switches the selected viewport between a square shape and one that fills its cell, through two
 * commands. Both shape flags are computed from the viewport each time they are read, so nothing is
 * cached here.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>Whether the selected view keeps a square shape (On) or fills its cell (Off).</summary>
    public class ViewSquareViewModel : ViewModelBase
    {
        private readonly Func<ViewportViewModel> _viewport;

        public ViewSquareViewModel(Func<ViewportViewModel> selectedViewport)
        {
            _viewport = selectedViewport;
            On = new RelayCommand(() => Set(true));
            Off = new RelayCommand(() => Set(false));
        }

        /// <summary>
        /// When no viewport is selected this reads as not square, so IsIrregular is then true.
        /// </summary>
        public bool IsSquare => _viewport()?.IsSquare == true;

        public bool IsIrregular => !IsSquare;

        public ICommand On { get; }

        public ICommand Off { get; }

        private void Set(bool square)
        {
            var viewport = _viewport();
            // With nothing selected the commands do nothing and raise no change.
            if (viewport == null) return;
            viewport.IsSquare = square;
            // Both flags are raised because they derive from the same viewport value.
            RaisePropertyChanged(nameof(IsSquare));
            RaisePropertyChanged(nameof(IsIrregular));
        }
    }
}
