using System;
using System.Collections.Generic;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The utility rows under the graphs that a tool shows and hides (notes, channel labels): the
    /// tool's first press adds the row, the next press or the row's close button removes it.
    /// </summary>
    public static class UtilityMembers
    {
        private static readonly Dictionary<string, ViewportViewModel> Shown = new Dictionary<string, ViewportViewModel>();

        /// <summary>Adds the row that <paramref name="create"/> makes, or removes it when it is shown.</summary>
        public static void Toggle(string key, Func<MemberHeaderViewModel> create)
        {
            var ioc = VelbebexIoC.Default;
            if (!ioc.IsRegistered<UtilityViewportGridViewModel>())
            {
                return;
            }

            var grid = ioc.Resolve<UtilityViewportGridViewModel>();
            if (Shown.TryGetValue(key, out var viewport) && grid.ViewportGrid.Viewports.Contains(viewport))
            {
                Shown.Remove(key);
                grid.CloseUtility(viewport);
                return;
            }

            var header = create();
            header.Closed += (s, e) => Shown.Remove(key);
            Shown[key] = grid.ShowUtility(header);
        }
    }
}
