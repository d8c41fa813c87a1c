/*
 * Builds the formula tab. It stacks a formula entry view on top and, below it, a fixed-height
 * ThemedSlider holding the insert-items sections view, then disposes both when the tab is
 * disposed. Each child view is created by the view locator from the runtime type of the matching
 * nested view model on MathsChannelFormulaViewModel.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    internal sealed class FormulaView : VBox
    {
        private readonly MathsChannelFormulaViewModel _viewModel;
        private Widget _mathsFormulaView;
        private readonly CompositeDisposable _disposables;

        private readonly IViewLocator _viewLocator =
            VelbebexIoC.Default.Resolve<IViewLocator>();

        public FormulaView(MathsChannelFormulaViewModel viewModel)
        {
            _disposables = new CompositeDisposable();
            _viewModel = viewModel;
            Initialize();
        }

        private void Initialize()
        {
            // A fixed 404-pixel width. The child views get a 10-pixel left margin, and the tab
            // itself has none.
            WidthRequest = 404;
            MarginTop = 10;
            MarginLeft = 0;

            _mathsFormulaView =
                _viewLocator.CreateView(
                    _viewModel.MathsFormulaEntryViewModel.GetType(),
                    _viewModel.MathsFormulaEntryViewModel) as Widget;

            _disposables.Add(_mathsFormulaView);

            if (_mathsFormulaView != null)
            {
                _mathsFormulaView.MarginLeft = 10;

            }

            PackStart(_mathsFormulaView, false, false, 0);

            var slider = new ThemedSlider(true, false, false)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
                Valign = Align.Fill,
                HeightRequest = 448
            };
            _disposables.Add(slider);

            // This call also passes the locator itself, so the sections view can resolve further
            // views in the same way.
            var insertFormulaItemSectionsView = _viewLocator.CreateView(
                _viewModel.InsertFormulaItemSectionsViewModel.GetType(),
                _viewModel.InsertFormulaItemSectionsViewModel,
                _viewLocator) as InsertItemsSectionsView;

            _disposables.Add(insertFormulaItemSectionsView);

            if (insertFormulaItemSectionsView != null)
            {
                insertFormulaItemSectionsView.MarginLeft = 10;
            }

            // The slider is packed after the formula entry, so it sits below it. Its 448-pixel
            // HeightRequest sets how much of the sections view shows at once.
            PackStart(slider, false, true, 0);
            slider.Add(insertFormulaItemSectionsView);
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
