using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>
    /// The free colour chooser: it opens showing the previous and the current colour; the colour
    /// the user closes it with is passed on.
    /// </summary>
    public class ColorPickerViewModel : ViewModelBase
    {
        private readonly Action<Color> _setColour;
        private Color _currentColor;

        public ColorPickerViewModel(Color previousColor, Color currentColor, Action<Color> setColour)
        {
            PreviousColor = previousColor;
            _currentColor = currentColor;
            _setColour = setColour;
        }

        public Color PreviousColor { get; }

        public Color CurrentColor
        {
            get => _currentColor;
            private set => SetProperty(ref _currentColor, value);
        }

        /// <summary>The user chose this colour.</summary>
        public void SetColourOnClose(Color color)
        {
            CurrentColor = color;
            _setColour?.Invoke(color);
        }
    }
}
