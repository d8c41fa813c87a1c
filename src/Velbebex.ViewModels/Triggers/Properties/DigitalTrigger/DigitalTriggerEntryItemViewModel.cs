using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// One cell of the digital pattern: '0', '1', or empty for "don't care" on one pin. Typed or
    /// pasted text is checked; a paste of several characters fills this and the following cells.
    /// </summary>
    public class DigitalTriggerEntryItemViewModel : TriggerSettingsViewModelBase
    {
        public DigitalTriggerEntryItemViewModel(TriggerSettings settings, int index) : base(settings)
        {
            Index = index;
        }

        /// <summary>The pin number (D0 = 0).</summary>
        public int Index { get; }

        public string ChannelName => "D" + Index;

        /// <summary>The cell text: "0", "1", or empty for don't care.</summary>
        public string BinaryEntry
        {
            get
            {
                char c = Index < Settings.DigitalPattern.Length ? Settings.DigitalPattern[Index] : 'X';
                return c == 'X' ? string.Empty : c.ToString();
            }
            set
            {
                if (!TrySetEntry(value))
                {
                    // Refused: the view reads the unchanged text back.
                    RaisePropertyChanged(nameof(BinaryEntry));
                }
            }
        }

        /// <summary>Set by the Delete key: the cell goes back to don't care.</summary>
        public bool DeletePoint
        {
            get => false;
            set
            {
                if (value)
                {
                    Settings.SetPatternCharacter(Index, 'X');
                }
            }
        }

        /// <summary>Applies typed or pasted text; false (and no change) when any character is invalid.</summary>
        public bool TrySetEntry(string text)
        {
            string trimmed = (text ?? string.Empty).Replace(" ", string.Empty);
            if (trimmed.Length == 0)
            {
                return Settings.SetPatternCharacter(Index, 'X');
            }
            if (!trimmed.All(TriggerSettings.IsValidPatternCharacter) || Index + trimmed.Length > Settings.DigitalPinCount)
            {
                return false;
            }
            for (int i = 0; i < trimmed.Length; i++)
            {
                Settings.SetPatternCharacter(Index + i, trimmed[i]);
            }
            return true;
        }
    }
}
