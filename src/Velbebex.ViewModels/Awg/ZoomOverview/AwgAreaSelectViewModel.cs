/*
 * Drives the area-select button over the shared AwgZoomToolState, where PanMode false means area
 * select. This button and the pan button write and watch the same PanMode, so choosing one clears
 * the other's highlight when the tool raises Changed.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Awg.Toolbar;

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>Area select: dragging on the graph zooms to the dragged part.</summary>
    public class AwgAreaSelectViewModel : ViewModelBase
    {
        private readonly AwgZoomToolState _tool;

        public AwgAreaSelectViewModel(AwgZoomToolState tool)
        {
            _tool = tool;
            // Only ever writes false; returning to pan mode goes through the pan button's command.
            SelectAreaSelectMode = new RelayCommand(() => _tool.PanMode = false);
            _tool.Changed += OnChanged;
        }

        public ICommand SelectAreaSelectMode { get; }

        /// <summary>
        /// Always the inverse of the pan button's PanModeSelected on the same tool.
        /// </summary>
        public bool AreaSelectModeSelected => !_tool.PanMode;

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(AreaSelectModeSelected));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tool.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
