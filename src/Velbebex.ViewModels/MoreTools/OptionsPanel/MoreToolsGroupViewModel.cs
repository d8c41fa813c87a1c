using System.Collections.Generic;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// One titled group of tool tiles in the more-tools panel.
    /// </summary>
    public class MoreToolsGroupViewModel : ViewModelBase
    {
        public MoreToolsGroupViewModel(string title, IReadOnlyList<MoreToolsViewModelBase> tools)
        {
            Title = title;
            Tools = tools;
        }

        /// <summary>The localisation key of the group's title.</summary>
        public string Title { get; }

        public IReadOnlyList<MoreToolsViewModelBase> Tools { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var tool in Tools)
                {
                    tool.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
