/*
 * Runs the colour picker lightbox. Palette and channel colour buttons each call Choose, and the
 * buttons' IsSelected flags mark the swatch that matches the current Color. CustomIsSelected is
 * true when none of them matches. Select hands the current colour to the callback and closes;
 * Close only closes. Closing sets IsOpen false and also closes the shared lightbox, but only when
 * this picker is the one it shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Services.Helpers;

namespace Velbebex.ViewModels.Dialogs.ColorPicker
{
    /// <summary>
    /// The palette lightbox: a palette, the channel colours and a custom colour. Choosing a swatch
    /// makes its colour the current one; Select passes the current colour on and closes, Close
    /// closes without a change.
    /// </summary>
    public class ColorViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly Action<Color> _onSelected;
        private readonly List<ColorButtonViewModel> _colorButtons;
        private readonly List<ColorButtonViewModel> _channelColorButtons;
        private Color _color;
        /// <summary>
        /// Starts true and becomes false, never back, when the picker closes.
        /// </summary>
        private bool _isOpen = true;

        public ColorViewModel(Color originalColor, Action<Color> onSelected, string titleResourceString = "CommonTerms.SelectColour")
        {
            OriginalColor = originalColor;
            _color = originalColor;
            _onSelected = onSelected;
            TitleResourceString = titleResourceString;
            _colorButtons = ColorsHelper.CreateColorButtons().Select(c => new ColorButtonViewModel(c, Choose)).ToList();
            _channelColorButtons = ColorsHelper.CreateChannelColorButtons().Select(c => new ColorButtonViewModel(c, Choose)).ToList();
            SelectCommand = new RelayCommand(() =>
            {
                _onSelected?.Invoke(Color);
                CloseLightbox();
            });
            CloseCommand = new RelayCommand(CloseLightbox);
            // Marks the swatch of the original colour, if there is one, from the start.
            UpdateSelection();
        }

        public Color OriginalColor { get; }

        /// <summary>The colour chosen now.</summary>
        public Color Color
        {
            get => _color;
            set
            {
                // SetProperty returns false for an unchanged colour, so choosing the current
                // swatch again does no work.
                if (SetProperty(ref _color, value)) UpdateSelection();
            }
        }

        /// <summary>True while the current colour is none of the swatches.</summary>
        public bool CustomIsSelected => AllButtons.All(b => !b.IsSelected);

        public string TitleResourceString { get; }

        public IEnumerable<ColorButtonViewModel> ColorButtons => _colorButtons;

        public IEnumerable<ColorButtonViewModel> ChannelColorButtons => _channelColorButtons;

        /// <summary>False once the lightbox should close.</summary>
        public bool IsOpen
        {
            get => _isOpen;
            private set => SetProperty(ref _isOpen, value);
        }

        public ICommand SelectCommand { get; }

        public ICommand CloseCommand { get; }

        private IEnumerable<ColorButtonViewModel> AllButtons => _colorButtons.Concat(_channelColorButtons);

        private void Choose(Color color) => Color = color;

        private void UpdateSelection()
        {
            var found = false;
            foreach (var button in AllButtons)
            {
                // Matches on red, green and blue only, ignoring alpha. Once one button matches,
                // later buttons with the same colour stay unselected. A colour found in both the
                // palette and the channel colours therefore marks only the palette button.
                var selected = !found && button.Color.R == _color.R && button.Color.G == _color.G && button.Color.B == _color.B;
                found |= selected;
                button.IsSelected = selected;
            }
            RaisePropertyChanged(nameof(CustomIsSelected));
        }

        private void CloseLightbox()
        {
            IsOpen = false;
            // Leaves open any other lightbox that has since taken over.
            if (ReferenceEquals(LightboxModel.Instance.Current, this)) LightboxModel.Instance.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The picker disposes the buttons it created together with itself.
                foreach (var button in AllButtons) button.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
