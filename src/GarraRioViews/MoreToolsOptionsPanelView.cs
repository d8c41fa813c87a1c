/*
 * Builds the "more tools" options panel by stacking one view per group view model in a
 * single-column grid inside a ThemedSlider. A group is shown only when the view locator has a view
 * registered for its type and the created view is a GTK widget; other groups are skipped. The
 * slider, each group view and the title binding are owned by one CompositeDisposable released in
 * Dispose.
 */
using Gtk;
using Velbebex;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    sealed class MoreToolsOptionsPanelView : OptionsPanelViewBase<MoreToolsOptionsPanelViewModel>
    {
        private readonly MoreToolsOptionsPanelViewModel _viewModel;
        private readonly CompositeDisposable _disposables;
        private readonly IViewLocator _viewLocator;
        private ThemedSlider _themedSlider;
        private Grid _grid;

        public MoreToolsOptionsPanelView(MoreToolsOptionsPanelViewModel viewModel) : base(viewModel, false)
        {
            _viewModel = viewModel;
            _disposables = new CompositeDisposable();
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            AddViews();
            SetTitle();

            _viewModel.Invalidate();
        }

        private void AddViews()
        {
            _themedSlider = new ThemedSlider(true, false, false, null, null)
            {
                Hexpand = true,
                MarginBottom = 6
            };

            // Registered for disposal right away, so it is released even though the grid is added
            // to it only after the loop.
            _disposables.Add(_themedSlider);

            _grid = new Grid
            {
                RowHomogeneous = false,
                RowSpacing = 2,
                MarginTop = 10,
                MarginLeft = 9,
                MarginRight = 1,
                MarginBottom = 10,
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start
            };

            // Snapshots the groups so the loop indexes a fixed array.
            var viewModels = _viewModel.GroupViewModels.ToArray();

            for (int i = 0, count = viewModels.Length; i < count; ++i)
            {
                var viewModel = viewModels[i];

                // Checking registration first means types with no view are skipped rather than
                // handed to CreateView.
                if (_viewLocator.IsRegistered(viewModel.GetType()))
                {
                    if (_viewLocator.CreateView(viewModel.GetType(), viewModel) is Widget groupView)
                    {
                        _disposables.Add(groupView);
                        // The row is the group's position i, so a skipped group leaves its row
                        // unused rather than shifting later groups up.
                        _grid.Attach(groupView, 0, i, 1, 1);
                    }
                }
            }
            _themedSlider.AddWithViewport(_grid);

            SetContent(_themedSlider);
        }

        private void SetTitle()
        {
            _disposables.Add(this.Localize(() => Title, "Toolbars.MoreTools.Label"));
        }



        protected override void Dispose(bool disposing)
        {
            _ = OwnedHandle;

            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
