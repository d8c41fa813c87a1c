/*
 * Builds the wizard's decoder configuration page: a single column of decoder input views and,
 * below it, a two-column grid of advanced option views, inside a FixedBox of the default layout
 * size. Each view is created through the view locator from the view models in the two collections
 * of SerialDecodingConfigurationViewModel. The constructor lays out the grids, subscribes to both
 * collections, and then adds views for the items already present, so handlers and adders always
 * find the grids built. Adds append views, while a Remove or Reset removes and disposes every view
 * of that collection.
 */
namespace GarraRio.GTK.SerialDecoding.Wizard.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using AdvancedOptions;
    using Controls;
    using Controls.Themed;
    using Gtk;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
    using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
    using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;
    using GarraRioViews;

    public class SerialDecodingConfigurationView : Grid
    {
        #region Dependencies

        private readonly SerialDecodingConfigurationViewModel _viewModel;

        private readonly IViewLocator _viewLocator = VelbebexIoC
            .Default
            .Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private readonly ISynchronizer _synchronizer = VelbebexIoC
            .Default
            .Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// A single column of input views. Its child count doubles as the next free row index in
        /// AddInputView.
        /// </summary>
        private Grid _inputsGrid;

        private Grid _advancedOptionsGrid;

        private readonly CompositeDisposable _resources;

        #endregion

        #region Constructor

        public SerialDecodingConfigurationView(SerialDecodingConfigurationViewModel vm)
        {
            _viewModel = vm;
            _resources = [];
            InitializeComponents();
            BindViewModel();
            FillCollections();
        }

        #endregion

        #region Inilialization Methods


        private void InitializeComponents()
        {
            SetSizeRequest(LayoutConstants.DefaultSize.Width, LayoutConstants.DefaultSize.Height);

            FixedBox
                fixedForegroundBox = new(true, true)
                    { WidthRequest = LayoutConstants.DefaultSize.Width, HeightRequest = LayoutConstants.DefaultSize.Height };
            Grid container = new();

            _inputsGrid = new Grid
                {
                    MarginTop = 10,
                    MarginBottom = 25,
                    MarginLeft = 10,
                    MarginRight = 10,
                    Hexpand = true,
                    Valign = Align.Start,
                    Halign = Align.Fill,
                };
            container.Attach(_inputsGrid, 0, 0, 1, 1);

            _advancedOptionsGrid = new Grid
                {
                    MarginLeft = 10,
                    MarginRight = 10,
                    ColumnHomogeneous = true,
                    RowHomogeneous = true,
                    ColumnSpacing = 16,
                    RowSpacing = 15,
                    Vexpand = true,
                    Hexpand = true,
                    Valign = Align.Start,
                    Halign = Align.Fill,
                };
            // This placeholder spans both columns of row 0. ClearAdvancedOptions never removes it,
            // and AddAdvancedView subtracts it from the child count.
            _advancedOptionsGrid.Attach(new Box(Orientation.Horizontal, 0), 0, 0, 2, 1);

            container.Attach(_advancedOptionsGrid, 0, 1, 1, 1);


            ThemedSlider scrollBox = new(true, false, false)
            {
                container
            };
            fixedForegroundBox.Add(scrollBox);
            Attach(fixedForegroundBox, 0, 0, 1, 1);
        }


        #endregion

        #region Event Handlers

        private void DataSourcesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Widget changes are posted to the main thread through the synchronizer instead of
            // running on the thread that raised the event.
            _synchronizer.InvokeOnMainThread(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:

                        IEnumerable<DecoderInputViewModelBase>? newItems = e.NewItems
                            ?.Cast<DecoderInputViewModelBase>();

                        if (newItems == null) break;

                        foreach (DecoderInputViewModelBase item in newItems)
                            AddInputView(item);
                        break;
                    // Remove is handled like Reset: every input view is removed and disposed, not
                    // only the removed item.
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Reset:
                        ClearInputsDisposeWidgets();
                        break;
                    // Move and Replace end in ArgumentOutOfRangeException.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Child views are removed and disposed before the collection subscriptions in
                // _resources are dropped.
                ClearInputsDisposeWidgets();
                ClearAdvancedOptions();
                _resources.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Unlike the input handler, this one changes the grid directly on the thread that raised
        /// the event.
        /// </summary>
        private void OnAdvancedOptionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType skips any new entries that are not AdvancedOptionViewModelBase.
                    foreach (AdvancedOptionViewModelBase item in e.NewItems!.OfType<AdvancedOptionViewModelBase>())
                        AddAdvancedView(item);
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    ClearAdvancedOptions();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        #endregion

        #region Misc

        private void AddInputView(DecoderInputViewModelBase inputViewModel)
        {
            Type inputType = inputViewModel.GetType();
            Gtk.Widget? widget;

            // Analog inputs are created with explicit arguments through the locator: 8 elements
            // per row and a visible header. Every other input type uses the locator's default
            // construction.
            if (inputType == typeof(AnalogDecoderInputViewModel))
                widget = _viewLocator.CreateView(inputType, inputViewModel, 8, true) as Widget;
            else
                widget = _viewLocator.CreateView(inputType, inputViewModel) as Widget;

            // A view model whose view is not a Widget is skipped without error.
            if (widget is null) return;
            int i = _inputsGrid.Children.Length;
            // Every view after the first gets a 16-pixel gap above it, and the first sits flush at
            // row 0.
            widget.MarginTop = i > 0 ? 16 : 0;
            _inputsGrid.Attach(widget, 0, i, 1, 1);
        }

        private void FillCollections()
        {
            foreach (var input in _viewModel.DecoderInputViewModels)
                AddInputView(input);
            foreach (var item in _viewModel.AdvancedOptions)
                AddAdvancedView(item);
        }

        private void ClearInputsDisposeWidgets()
        {
            // Children is an array here (its Length is read elsewhere), so removing widgets inside
            // the loop does not disturb the iteration.
            foreach (Widget childWidget in _inputsGrid.Children)
            {
                _inputsGrid.Remove(childWidget);
                childWidget.Dispose();
            }
        }

        private void AddAdvancedView(AdvancedOptionViewModelBase addedItem)
        {
            if (_viewLocator.CreateView(
                    addedItem.GetType(),
                    addedItem) is not AdvancedOptionViewBase newView) return;
            // The placeholder already counts as one child, so the first option gets num 0 and goes
            // to column 0, row 0. The second gets num 1 and goes to column 1, row 0. The third
            // gets num 2 and goes to column 0, row 1.
            int num = _advancedOptionsGrid.Children.Length - 1;
            int left = num % 2;
            int top = num / 2;
            _advancedOptionsGrid.Attach(newView, left, top, 1, 1);
        }

        public void BindViewModel()
        {
            // FromEventPattern attaches the handler when subscribed and detaches it when the
            // subscription is disposed, so storing it in _resources ties the event's lifetime to
            // this view.
            IDisposable observable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler,
                    NotifyCollectionChangedEventArgs>(
                    handler => _viewModel.DecoderInputViewModels.CollectionChanged += handler,
                    handler => _viewModel.DecoderInputViewModels.CollectionChanged -= handler).
                Subscribe(x => DataSourcesOnCollectionChanged(x.Sender, x.EventArgs));

            _resources.Add(observable);

            IDisposable observable1 = Observable.FromEventPattern<NotifyCollectionChangedEventHandler,
                    NotifyCollectionChangedEventArgs>(
                    handler => _viewModel.AdvancedOptions.CollectionChanged += handler,
                    handler => _viewModel.AdvancedOptions.CollectionChanged -= handler).
                Subscribe(x => OnAdvancedOptionsCollectionChanged(x.Sender, x.EventArgs));

            _resources.Add(observable1);
        }

        #endregion

        #region Collection Methods

        private void ClearAdvancedOptions()
        {
            // OfType leaves the placeholder Box in place, which keeps the index arithmetic in
            // AddAdvancedView valid after a clear.
            foreach (AdvancedOptionViewBase advancedOptionViewBase in _advancedOptionsGrid.Children.OfType<AdvancedOptionViewBase>())
            {
                _advancedOptionsGrid.Remove(advancedOptionViewBase);
                advancedOptionViewBase.Dispose();
            }
        }

        #endregion
    }
}
