using System;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>Which zoom tool the overview uses: area select or pan (shared by its two buttons and the graph).</summary>
    public sealed class AwgZoomToolState
    {
        private bool _pan;

        public event EventHandler Changed;

        public bool PanMode
        {
            get => _pan;
            set
            {
                if (_pan == value) return;
                _pan = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
