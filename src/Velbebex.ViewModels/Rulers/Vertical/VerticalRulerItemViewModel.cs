/*
 * Presents one channel's signal-ruler pair: a mode chosen from Off, First or Both that is read and
 * written straight through to the pair, the pair's name, and a colour picked by channel index. The
 * pair's Changed event raises a Mode change so the chooser follows edits made elsewhere, and
 * Dispose removes that handler. Available is held only here; it starts true and raises a change
 * when set.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Vertical
{
    /// <summary>The signal rulers of one channel: off, one ruler, or both.</summary>
    public class VerticalRulerItemViewModel : ViewModelBase
    {
        private static readonly Color[] Colours =
        {
            Color.FromArgb(0x1E, 0x5A, 0xFF), Color.FromArgb(0xE6, 0x1E, 0x1E), Color.FromArgb(0x1E, 0xA0, 0x1E), Color.FromArgb(0xD2, 0xB4, 0x00)
        };

        private readonly RulerPair _rulers;
        private bool _available = true;

        public VerticalRulerItemViewModel(RulerPair rulers)
        {
            _rulers = rulers;
            _rulers.Changed += OnChanged;
        }

        public ObservableCollection<string> Choices { get; } = new ObservableCollection<string> { "Off", "First", "Both" };

        public string Mode
        {
            get => _rulers.Mode;
            set => _rulers.Mode = value;
        }

        public string Name => _rulers.Name;

        /// <summary>
        /// The absolute channel index cycles through the four colours; for example, index 5 gives
        /// the second entry and -3 the fourth.
        /// </summary>
        public Color Colour => Colours[Math.Abs(_rulers.ChannelIndex) % Colours.Length];

        public bool Available
        {
            get => _available;
            set => SetProperty(ref _available, value);
        }

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(Mode));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _rulers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
