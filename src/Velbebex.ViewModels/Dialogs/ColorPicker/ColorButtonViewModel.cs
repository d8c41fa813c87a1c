using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>One colour swatch of a palette: its colour, whether it is the chosen one, and the command choosing it.</summary>
    public class ColorButtonViewModel : ViewModelBase
    {
        private bool _isSelected;

        public ColorButtonViewModel(Color color, Action<Color> select)
        {
            Color = color;
            SelectColor = new RelayCommand(() => select(color));
        }

        public Color Color { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public ICommand SelectColor { get; }
    }
}
