/*
 * Steps the table font size through the AvailableFontOptions values, starting at Medium; FontUp
 * and FontDown are further names for the same two commands.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls
{
    /// <summary>The table's font size, stepped smaller and larger.</summary>
    public class SerialDecodingTableFontSizeViewModel : ViewModelBase
    {
        private AvailableFontOptions _fontSize = AvailableFontOptions.Medium;

        public SerialDecodingTableFontSizeViewModel()
        {
            // The enum is stepped as integers and clamped to Small and XxLarge, so the steps
            // assume consecutive values. Up at XxLarge sets the same value again, and SetProperty
            // then raises nothing.
            IncreaseFontSize = new RelayCommand(() => FontSize = (AvailableFontOptions)Math.Min((int)AvailableFontOptions.XxLarge, (int)_fontSize + 1));
            DecreaseFontSize = new RelayCommand(() => FontSize = (AvailableFontOptions)Math.Max((int)AvailableFontOptions.Small, (int)_fontSize - 1));
        }

        public AvailableFontOptions FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }

        public ICommand IncreaseFontSize { get; }

        public ICommand DecreaseFontSize { get; }

        /// <summary>The font-size selector's up button: <see cref="IncreaseFontSize"/>.</summary>
        public ICommand FontUp => IncreaseFontSize;

        /// <summary>The font-size selector's down button: <see cref="DecreaseFontSize"/>.</summary>
        public ICommand FontDown => DecreaseFontSize;
    }
}
