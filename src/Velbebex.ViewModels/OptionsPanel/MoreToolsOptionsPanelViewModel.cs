using System.Collections.Generic;
using System.Linq;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The more-tools options panel: every tool's tile, in titled groups. A tile opens its tool;
    /// its star makes the tool a favourite.
    /// </summary>
    public class MoreToolsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MoreToolsOptionsPanelViewModel()
        {
            var tiles = MoreToolsCatalogue.CreateTiles(MoreToolsCatalogue.OptionsPanelNamespace);
            var groups = new List<MoreToolsGroupViewModel>();
            foreach (var group in MoreToolsCatalogue.Groups)
            {
                var members = tiles.Where(t => group.Value.Contains(t.ToolKey)).ToList();
                groups.Add(new MoreToolsGroupViewModel(group.Key, members));
            }

            // Tools that belong to no group go in a last group of their own.
            var others = tiles.Where(t => !MoreToolsCatalogue.Groups.Any(g => g.Value.Contains(t.ToolKey))).ToList();
            if (others.Count > 0)
            {
                groups.Add(new MoreToolsGroupViewModel("Toolbars.MoreTools.Group.Other", others));
            }

            GroupViewModels = groups;
        }

        public IReadOnlyList<MoreToolsGroupViewModel> GroupViewModels { get; }

        /// <summary>
        /// Opens the more-tools panel, or closes it when it is open. Each opening makes a new
        /// panel, which is disposed when the options panel moves on.
        /// </summary>
        public static void Toggle()
        {
            var service = OptionsPanelService.Instance;
            if (service.CurrentViewModel is MoreToolsOptionsPanelViewModel)
            {
                service.Close();
            }
            else
            {
                service.Show(new MoreToolsOptionsPanelViewModel());
            }
        }

        public override void OnClosed()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var group in GroupViewModels)
                {
                    group.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
