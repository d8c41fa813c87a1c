/*
 * Keeps a vertical list of item views in step with the view model's ProgressBars collection, with
 * a themed divider line drawn above the list. Each item view is created through the view locator
 * from the item's runtime type, recorded in a dictionary keyed by item, and packed from the end of
 * the list. The constructor subscribes to collection changes before adding views for the items
 * already present. Because the add path skips items that already have a view, an item that is both
 * present and reported as added gets only one view. Two composites split ownership: one holds the
 * fixed widgets and the subscription, the other holds the item views.
 */
#nullable enable

using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Interfaces.ViewModels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.LeftNavigation;
using Velbebex.ViewModels.ProgressBars;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.ProgressBars
{
    public class ProgressBarsView : Grid
    {
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly ProgressBarsViewModel _viewModel;
        /// <summary>
        /// Maps each item to its view so that removal can find the widget; AddProgressBar refuses a
        /// second entry for the same item.
        /// </summary>
        private readonly Dictionary<ProgressBarItemViewModel, Widget> _progressBarViews = new Dictionary<ProgressBarItemViewModel, Widget>();
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds only the item views, so a Reset can empty it without touching the divider, the
        /// list or the subscription.
        /// </summary>
        private readonly CompositeDisposable _viewModelDisposables = new CompositeDisposable();

        private VBox _listView;
        private Box _divider;

        public ProgressBarsView(ProgressBarsViewModel vm)
        {
            _viewModel = vm;

            BuildUi();
            BindCommands();

            // Runs after BindCommands, so items added during or after this loop are still covered
            // by the collection handler.
            foreach (var item in _viewModel.ProgressBars)
            {
                AddProgressBar(item);
            }
        }

        /// <summary>
        /// Build the widgets
        /// </summary>
        private void BuildUi()
        {
            Valign = Align.End;
            Vexpand = true;
            Halign = Align.Fill;
            Hexpand = true;

            _listView = new VBox
            {
                HeightRequest = 40,
                Spacing = 2
            };

            _divider = new Box(Orientation.Horizontal, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                HeightRequest = 5
            };
            _compositeDisposable.Add(_listView);
            _compositeDisposable.Add(_divider);

            Attach(_divider, 0, 0, 1, 1);
            Attach(_listView, 0, 1, 1, 1);

            ApplyCommonStyle();
        }

        /// <summary>
        /// Define the CSS for theming
        /// </summary>
        private void ApplyCommonStyle()
        {
            // A verbatim string, not an interpolated one, so the {{SeparatorColor}} placeholder
            // reaches ThemeCssProvider with its braces unchanged.
            string css = @"
@define-color divider_color {{SeparatorColor}};

.divider {
  border-top: 1px solid @divider_color;
}
";
            var themedCssProvider = new ThemeCssProvider(css, null);
            // Applies the divider class to the box, which draws a 1 px top border in the themed
            // separator colour.
            themedCssProvider.ThemeWidget(_divider, "divider", false);
        }

        /// <summary>
        /// Bind to events, commands, etc.
        /// </summary>
        private void BindCommands()
        {
            ((INotifyCollectionChanged)_viewModel.ProgressBars).CollectionChanged += ProgressBars_CollectionChanged;
            // Unsubscribing through the composite means disposing the view stops collection events
            // from reaching it.
            _compositeDisposable.Add(Disposable.Create(() => ((INotifyCollectionChanged)_viewModel.ProgressBars).CollectionChanged -= ProgressBars_CollectionChanged));
        }

        /// <summary>
        /// Handle add/remove progress bars
        /// </summary>
        private void ProgressBars_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Handles Add, Remove and Reset; any other action falls through the switch without
            // effect.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType skips entries that are not progress bar items, so unrelated objects
                    // never reach AddProgressBar.
                    foreach (var newItem in e.NewItems.OfType<ProgressBarItemViewModel>())
                    {
                        AddProgressBar(newItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems.OfType<ProgressBarItemViewModel>())
                    {
                        RemoveProgressBar(oldItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a Reset the old items are not reported, so every item view is dropped
                    // in one step.
                    ClearProgressBars();
                    break;
            }
        }

        /// <summary>
        /// Create a progress bar widget for the view model and add it to the list
        /// </summary>
        private void AddProgressBar(ProgressBarItemViewModel vm)
        {
            // A duplicate add returns early, which keeps one view per item.
            if (_progressBarViews.TryGetValue(vm, out _))
            {
                return;
            }
            
            // When the locator returns null or something that is not a Widget, the item gets no
            // view and is not recorded, so a later remove for it returns at once.
            if (_viewLocator.CreateView(vm.GetType(), new object[] { vm }) is not Widget view)
            {
                return;
            }

            _progressBarViews.Add(vm, view);
            // PackEnd places each new view nearer the start than the ones packed before it. For
            // example, after items A and B are added in that order, A sits at the bottom and B
            // sits just above it.
            _listView.PackEnd(view, false, false, 0);
            _viewModelDisposables.Add(view);
        }

        /// <summary>
        /// Remove the progress bar widget from the list 
        /// </summary>
        private void RemoveProgressBar(ProgressBarItemViewModel vm)
        {
            if (!_progressBarViews.TryGetValue(vm, out var view))
            {
                return;
            }

            // The dictionary entry goes first, so the item no longer maps to a view that is being
            // torn down.
            _progressBarViews.Remove(vm);
            
            _listView.Remove(view);
            _viewModelDisposables.Remove(view);
            view.Dispose();
        }

        /// <summary>
        /// Remove all progress bar widgets from the list 
        /// </summary>
        private void ClearProgressBars()
        {
            // Always removes the first child until none remain, which avoids indexing into a list
            // that shrinks on each removal.
            while (_listView.Children.Length != 0)
            {
                _listView.Remove(_listView.Children[0]);
            }

            _progressBarViews.Clear();
            // CompositeDisposable.Clear disposes every view it holds and then empties the
            // composite.
            _viewModelDisposables.Clear();
        }

        /// <summary>
        /// Handle correct disposal of CompositeDisposables
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _compositeDisposable.Dispose();
                // The item views are released after the subscription, so no collection event can
                // add a view during teardown.
                _viewModelDisposables.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
