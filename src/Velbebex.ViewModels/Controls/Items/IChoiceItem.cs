using System.Windows.Input;

namespace Velbebex.ViewModels.Controls.Items
{
    /// <summary>One picture button of a choice list: its title, its picture, whether it is the current choice, and the command that chooses it.</summary>
    public interface IChoiceItem
    {
        string TitleResourceId { get; }

        string ImageResourceId { get; }

        bool IsSelected { get; }

        ICommand Select { get; }
    }
}
