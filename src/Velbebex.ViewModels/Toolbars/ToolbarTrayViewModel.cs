using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The toolbar tray at the top of the main window: the capture toolbars, the favourites
    /// strip, the "more tools" tile and the logo, left to right.
    /// </summary>
    public class ToolbarTrayViewModel : ViewModelBase
    {
        /// <summary>
        /// The toolbars that other areas own, by full type name, in tray order. Each one that
        /// exists is taken from the container, so it is the same instance everywhere.
        /// </summary>
        public static readonly IReadOnlyList<string> AreaToolbars = new[]
        {
            "Velbebex.ViewModels.Toolbars.CapturePlaybackToolbarViewModel",
            "Velbebex.ViewModels.Toolbars.WaveformBufferToolbarViewModel",
            "Velbebex.ViewModels.Toolbars.TimebaseToolbarViewModel",
            "Velbebex.ViewModels.Toolbars.ResolutionToolbarViewModel",
            "Velbebex.ViewModels.Toolbars.TriggerOptionsToolbarViewModel",
        };

        private readonly List<ViewModelBase> _owned = new List<ViewModelBase>();

        public ToolbarTrayViewModel()
        {
            var toolbars = new List<ViewModelBase>();
            foreach (var name in AreaToolbars)
            {
                var toolbar = ResolveToolbar(name);
                if (toolbar != null)
                {
                    toolbars.Add(toolbar);
                }
            }

            Favourites = new FavouritesToolbarTrayViewModel();
            MoreTools = new MoreToolsToolbarViewModel();
            NotificationLogo = new NotificationLogoToolbarViewModel();
            _owned.Add(Favourites);
            _owned.Add(MoreTools);
            _owned.Add(NotificationLogo);

            // More tools comes before the favourites, as in the tools panel.
            toolbars.Add(MoreTools);
            toolbars.Add(Favourites);
            toolbars.Add(NotificationLogo);
            Toolbars = toolbars;
        }

        /// <summary>Every toolbar of the tray, in order.</summary>
        public IReadOnlyList<ViewModelBase> Toolbars { get; }

        public FavouritesToolbarTrayViewModel Favourites { get; }

        public MoreToolsToolbarViewModel MoreTools { get; }

        public NotificationLogoToolbarViewModel NotificationLogo { get; }

        private static ViewModelBase ResolveToolbar(string typeName)
        {
            var type = typeof(ToolbarTrayViewModel).Assembly.GetType(typeName);
            if (type == null)
            {
                return null;
            }

            try
            {
                return VelbebexIoC.Default.Resolve(type) as ViewModelBase;
            }
            catch (Exception e)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, $"Toolbar {type.Name} could not be created: {e}", "MainWindow");
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var toolbar in _owned)
                {
                    toolbar.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
