using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>Chooses where an action's callback writes its file.</summary>
    public class SaveFileActionDialogViewModel : PathDialogViewModel
    {
        public SaveFileActionDialogViewModel(Action<string> onChosen, string filePath = null, string filters = null) : base(onChosen, filePath)
        {
            Filters = filters;
        }

        /// <summary>The filter string ("Name (*.ext)|*.ext"); null gives the generic filter.</summary>
        public string Filters { get; }
    }
}
