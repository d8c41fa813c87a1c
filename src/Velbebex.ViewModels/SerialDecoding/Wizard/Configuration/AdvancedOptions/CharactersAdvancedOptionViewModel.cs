/*
 * Edits a text option. The text itself lives only in Option.Value, and this view model keeps a
 * caret position and a selection that the backspace command works from.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A text option (e.g. packet delimiter characters), with backspace and clear.</summary>
    public class CharactersAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        private int _selectionStart;
        private int _selectionLength;

        public CharactersAdvancedOptionViewModel(DecoderOption option) : base(option)
        {
            Backspace = new RelayCommand(DoBackspace);
            ClearText = new RelayCommand(() => CharacterInput = string.Empty);
        }

        public string CharacterInput
        {
            get => Option.Value as string ?? string.Empty;
            set
            {
                // Null is stored as empty. After any write the caret moves to the end and the
                // selection is cleared, so the next backspace acts at the end of the text.
                Option.Value = value ?? string.Empty;
                SelectionStart = CharacterInput.Length;
                SelectionLength = 0;
            }
        }

        /// <summary>
        /// A Max of zero or less means there is no length limit. For example, with Max 4, "ABCD" is
        /// valid but "ABCDE" is not.
        /// </summary>
        public bool IsValid => Option.Max <= 0 || CharacterInput.Length <= Option.Max;

        public int SelectionStart
        {
            get => _selectionStart;
            set => SetProperty(ref _selectionStart, value);
        }

        public int SelectionLength
        {
            get => _selectionLength;
            set => SetProperty(ref _selectionLength, value);
        }

        public ICommand Backspace { get; }

        public ICommand ClearText { get; }

        private void DoBackspace()
        {
            var text = CharacterInput;
            // Clamps a stale caret to the text length. For example, in "ABCD" with the caret at 2
            // and no selection, backspace removes "B" and leaves "ACD". With a selection starting
            // at 1 of length 5, it removes min(5, 3) characters and leaves "A".
            int start = System.Math.Min(_selectionStart, text.Length);
            if (_selectionLength > 0)
            {
                CharacterInput = text.Remove(start, System.Math.Min(_selectionLength, text.Length - start));
            }
            else if (start > 0)
            {
                CharacterInput = text.Remove(start - 1, 1);
            }
        }
    }
}
