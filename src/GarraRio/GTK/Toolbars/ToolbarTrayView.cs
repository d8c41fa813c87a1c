using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Toolbars;
using Velbebex.Services.FeatureFlagging;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.Toolbars
{
    /// <summary>
    /// Lays out all toolbars whose view model type has a registered view in one horizontal row, and
    /// owns the views it creates.
    /// </summary>
    public class ToolbarTrayView : Grid
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vm"></param>
        public ToolbarTrayView(ToolbarTrayViewModel vm)
        {
            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            Margin = 5;
            MarginBottom = 5;
            CanFocus     = true;

            var hBox = new HBox
            {
                Halign = Align.Fill,
                Hexpand = true,
            };
            hBox.Name = "toolbarsHBox";

            NotificationLogoToolbarView nlv = null;
            Widget favourites = null;
            
            foreach (var vmToolbar in vm.Toolbars)
            {
                var viewModelType = vmToolbar.GetType();
                // View models with no registered view, or whose view is not a Widget, are skipped
                // without error.
                if (!viewLocator.IsRegistered(viewModelType))
                {
                    continue;
                }

                if (viewLocator.CreateView(viewModelType, vmToolbar) is not Widget newToolbar)
                {
                    continue;
                }

                if (newToolbar is NotificationLogoToolbarView v)
                {
                    nlv = v;
                }

                // Only the favourites toolbar expands to take the spare width; every other toolbar
                // keeps its natural size.
                if (newToolbar is FavouritesToolbarTrayView)
                {
                    favourites = newToolbar;
                    hBox.PackStart(newToolbar, true, true, 5);
                }
                else
                {
                    hBox.PackStart(newToolbar, false, false, 5);
                }

                _disposables.Add(newToolbar);
            }
            
            Attach(hBox, 0, 0, 1, 1);

            if (FeatureFlag.IsEnabled("DebugCrashGenerator"))
            {
                var crashGeneratorControl = new CrashGeneratorControl();
                // The debug control is added after all toolbars, so it ends up at the end of the
                // row.
                hBox.Add(crashGeneratorControl);
                _disposables.Add(crashGeneratorControl);
            }

            if (nlv is null)
            {
                return;
            }
            // The notification logo view is moved into a second box attached to the same grid
            // cell, so it overlays the toolbar row. It leaves the first box before it is packed
            // into the second, since a widget can have only one parent.
            var eBox = new HBox();

            hBox.Remove(nlv);
            // The logo sits at the end of the row, in the spare width the favourites leave.
            nlv.Halign = Align.End;
            eBox.PackStart(nlv, true, true, 5);
            // The favourites (the last toolbar of the row) leave the logo's width free, so no
            // favourite lies under it.
            if (favourites != null)
            {
                nlv.SizeAllocated += (o, args) => favourites.MarginEnd = args.Allocation.Width;
            }

            Attach(eBox, 0, 0, 1, 1);
            _disposables.Add(nlv);
        }

        /// <summary>
        /// Take focus on button release
        /// </summary>
        /// <param name="evnt"></param>
        /// <returns></returns>
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Clicking empty tray space takes keyboard focus to the tray, which is focusable for
            // this reason.
            HasFocus = true;
            return base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
