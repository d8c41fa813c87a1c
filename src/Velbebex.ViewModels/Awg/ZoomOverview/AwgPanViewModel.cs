/*
 * Drives the pan button over the shared AwgZoomToolState, where PanMode true means pan. This is
 * the opposite of the area-select button on the same tool.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Awg.Toolbar;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>Pan: dragging on the graph moves the zoomed part.</summary>
    public class AwgPanViewModel : ViewModelBase
    {
        private readonly AwgZoomToolState _tool;

        public AwgPanViewModel(AwgZoomToolState tool)
        {
            _tool = tool;
            // Only ever writes true; leaving pan mode goes through the area-select button's
            // command.
            SelectPanMode = new RelayCommand(() => _tool.PanMode = true);
            _tool.Changed += OnChanged;
        }

        public ICommand SelectPanMode { get; }

        public bool PanModeSelected => _tool.PanMode;

        /// <summary>
        /// Raised on every tool change, so the highlight follows PanMode whichever button set it.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(PanModeSelected));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tool.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
