/*
 * Lists the measurements a user can add under a localized channel "Source" selector, grouped by
 * category into six expanders stacked inside a themed slider. Construction builds all widgets
 * first and only then subscribes to each category's collection. Later Add, Remove and Reset
 * notifications therefore find their expander ready and add, remove or clear its children. An
 * expander is shown when it gains its first item and hidden when it becomes empty. The amplitude,
 * spectrum and power expanders also follow applicability flags on the view model. Subscriptions
 * and created widgets are collected in one CompositeDisposable, which is released on Dispose.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.Interfaces.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.Common.Types.Collections;
using System.Collections.Specialized;

namespace GarraRio.GTK.Measurements
{
    public sealed class MeasurementsSelectionView : Gtk.Grid
    {
        private readonly MeasurementsSelectionViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// This outer vertical box is the grid's only child and holds the channel selector above
        /// the measurements list.
        /// </summary>
        private Gtk.VBox _box;

        private ThemedCssProvider _cssProvider;

        private SubViewExpander _measurementsBasicExpander;
        private SubViewExpander _measurementsSpectrumExpander;
        private SubViewExpander _measurementsAmplitudeExpander;
        private SubViewExpander _measurementsTimeExpander;
        private SubViewExpander _measurementsMultiChannelExpander;
        private SubViewExpander _measurementsPowerExpander;

        /// <summary>
        /// This box stacks the expanders 10 pixels apart. CreateExpander packs into it, so
        /// InitializeTabsList must run before InitializeExpanders.
        /// </summary>
        private Gtk.VBox _measurementsList;

        public MeasurementsSelectionView(MeasurementsSelectionViewModel viewModel)
        {
            _viewModel = viewModel;
            
            InitializeComponent();
            InitializeEventHandlers();
        }

        /// <summary>
        /// CreateExpander prefixes each key with "Measurements." to form the localization key. The
        /// spectrum key is taken from MeasurementTypes rather than MeasurementCategory.
        /// </summary>
        private static readonly string BasicExpanderKey = MeasurementCategory.Basic.ToString();
        private static readonly string SpectrumExpanderKey = MeasurementTypes.Spectrum.ToString();
        private static readonly string AmplitudeExpanderKey = MeasurementCategory.Amplitude.ToString();
        private static readonly string TimeExpanderKey = MeasurementCategory.Time.ToString();
        private static readonly string MultiChannelExpanderKey = MeasurementCategory.MultiChannel.ToString();
        private static readonly string PowerExpanderKey = MeasurementCategory.Power.ToString();

        /// <summary>
        /// The order matters: the selector is packed first so it sits on top, and the list box must
        /// exist before any expander is packed into it.
        /// </summary>
        private void InitializeComponent()
        {
            _box = new Gtk.VBox(false, 0)
            {
                Halign = Align.Fill,
                Hexpand = false,
                MarginLeft = 9,
                MarginRight = 9,
                MarginBottom = 6
            };

            InitializeChannelSelector();
            InitializeTabsList();
            InitializeExpanders();

            base.Add(_box);
        }

        private void InitializeChannelSelector()
        {
            var mainContainer = new Gtk.HBox(false, 0)
            { Halign = Align.Fill, Hexpand = true };

            var controlBoxContainer = new Gtk.VBox(false, 0)
            { Halign = Align.Fill, Hexpand = true };
            mainContainer.PackStart(controlBoxContainer, true, true, 0);

            var label = new Gtk.Label
            {
                Halign = Align.Start,
                MarginTop = 11,
                MarginBottom = 5
            };
            _disposables.Add(label.Localize("CommonTerms.Source"));

            _cssProvider = new ThemedCssProvider();
            _disposables.Add(_cssProvider);
            _cssProvider.ThemeWidget(label);

            controlBoxContainer.PackStart(label, false, false, 0);

            var columns = _viewModel.ChannelColumns;
            // The first argument divides 190 pixels by the column count using integer division.
            // For example, 2 columns give 95 pixels each and 3 give 63.
            var channelSelect = new SynchronizedChoiceWrappingMultiStateControl(
                190 / _viewModel.ChannelColumns,
                22,
                columns,
                _viewModel.ChannelChoices)
            {
                HeightRequest = 22,
                Vexpand = false,
                Hexpand = true,
                Halign = Align.Fill,
                MarginBottom = 15
            };
            _disposables.Add(channelSelect);

            controlBoxContainer.PackStart(channelSelect, false, false, 0);

            _box.PackStart(mainContainer, false, false, 0);
            _disposables.Add(mainContainer);
        }
       
        private void InitializeTabsList()
        {
            var eventBox = new EventBox();

            // The list sits in an event box inside the themed slider. The slider is wrapped in a
            // horizontal box that expands vertically so the list can grow to the available height.
            var sliderContainer = new ThemedSlider()
            {
                Vexpand = true,
               Hexpand = true,
               Valign = Align.Fill,
               Halign = Align.Fill,
            };

            var sliderContainerBox = new Gtk.Box(Orientation.Horizontal, 0);
            sliderContainerBox.Add(sliderContainer);
            sliderContainerBox.Valign = Align.Fill;
            sliderContainerBox.Vexpand = true;

            _measurementsList = new Gtk.VBox(false, 10)
            {
                Vexpand = true,
                Valign = Align.Fill
            };
            eventBox.Add(_measurementsList);
            sliderContainer.Add(eventBox);

            // This is packed with expand and fill set to true, unlike the selector row, so the
            // list takes whatever height _box has left.
            _box.PackStart(sliderContainerBox, true, true, 0);
        }

        private void InitializeExpanders()
        {
            // Each expander starts with a snapshot of its collection sorted by
            // MeasurementSortOrder. Later changes arrive through the handlers attached in
            // InitializeEventHandlers.
            _measurementsBasicExpander = CreateExpander(MeasurementCategory.Basic, BasicExpanderKey, SortMeasurements(_viewModel.BasicMeasurements));
            _measurementsSpectrumExpander = CreateExpander(MeasurementCategory.Spectrum, SpectrumExpanderKey, SortMeasurements(_viewModel.SpectrumMeasurements));
            _measurementsAmplitudeExpander = CreateExpander(MeasurementCategory.Amplitude, AmplitudeExpanderKey, SortMeasurements(_viewModel.AmplitudeMeasurements));

            // This registers OnAmplitudeMeasurementApplicabilityChanged against
            // AmplitudeMeasurementsApplicable. The returned disposable is kept so the link ends
            // with the view.
            var amplitudeMeasurementsDisposable = _viewModel.AttachMethodUp(() => _viewModel.AmplitudeMeasurementsApplicable,
                OnAmplitudeMeasurementApplicabilityChanged);
            _disposables.Add(amplitudeMeasurementsDisposable);

            var spectrumMeasurementsDisposable =_viewModel.AttachMethodUp(() => _viewModel.SpectrumMeasurementsApplicable,
                OnSpectrumMeasurementApplicabilityChanged);
            _disposables.Add(spectrumMeasurementsDisposable);
            _measurementsTimeExpander = CreateExpander(MeasurementCategory.Time, TimeExpanderKey, SortMeasurements(_viewModel.TimeMeasurements));
            _measurementsMultiChannelExpander = CreateExpander(MeasurementCategory.MultiChannel, MultiChannelExpanderKey, SortMeasurements(_viewModel.MultiChannelMeasurements));
            _measurementsPowerExpander = CreateExpander(MeasurementCategory.Power, PowerExpanderKey, SortMeasurements(_viewModel.PowerMeasurements));

            var powerMeasurementsDisposable = _viewModel.AttachMethodUp(() => _viewModel.PowerMeasurementsApplicable,
               OnPowerMeasurementApplicabilityChanged);
            _disposables.Add(powerMeasurementsDisposable);
        }

        private SubViewExpander CreateExpander(MeasurementCategory category, string labelKey, MeasurementAddViewModel[] items)
        {
            var expanderLabelKey = "Measurements." + labelKey;
            var expanded = _viewModel.IsCategoryInitiallyExpanded(category);

            var expander = new SubViewExpander(items, expanderLabelKey)
            {
                MarginLeft = 0,
                MarginRight = 0,
                MarginTop = 0,
                MarginBottom = 0,
                Halign = Align.Fill,
                Hexpand = true
            };

            // An empty category starts hidden. AddMeasurement shows it again when its first item
            // arrives.
            if (!items.Any())
            {
                expander.HideAndDisableShowAll();
            }

            // Expanders are packed without expand, so they keep their natural height and stack in
            // creation order: Basic, Spectrum, Amplitude, Time, MultiChannel, Power.
            _measurementsList.PackStart(expander, false, true, 0);
            
            _disposables.Add(expander);

            return expander;
        }

        /// <summary>
        /// This runs after InitializeComponent, so every expander field is set before a
        /// notification can reach OnMeasurementsCollectionChanged.
        /// </summary>
        private void InitializeEventHandlers()
        {
            AttachLoadedEventHandlers(MeasurementCategory.Basic, _viewModel.BasicMeasurements);
            AttachLoadedEventHandlers(MeasurementCategory.Spectrum, _viewModel.SpectrumMeasurements);
            AttachLoadedEventHandlers(MeasurementCategory.Amplitude, _viewModel.AmplitudeMeasurements);
            AttachLoadedEventHandlers(MeasurementCategory.Time, _viewModel.TimeMeasurements);
            AttachLoadedEventHandlers(MeasurementCategory.MultiChannel, _viewModel.MultiChannelMeasurements);
            AttachLoadedEventHandlers(MeasurementCategory.Power, _viewModel.PowerMeasurements);
        }
        
        private void AttachLoadedEventHandlers(MeasurementCategory category, 
            INotifyCollectionChanged collection)
        {
            // FromEventPattern adds the handler when subscribed. Disposing the subscription
            // removes it through the second delegate, so each collection stops notifying this view
            // on Dispose.
            var handler = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => collection.CollectionChanged += h,
                    h => collection.CollectionChanged -= h)
                .Subscribe(e => OnMeasurementsCollectionChanged(category, e.EventArgs));
            _disposables.Add(handler);
        }

        private void OnMeasurementsCollectionChanged(MeasurementCategory category,
            NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset are handled; a Replace or Move notification throws
            // ArgumentOutOfRangeException.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Cast throws InvalidCastException if any new item is not a
                    // MeasurementAddViewModel. The items are copied to an array before being
                    // handed to the expander one at a time.
                    foreach (var item in e.NewItems.Cast<MeasurementAddViewModel>().ToArray())
                    {
                        AddMeasurement(category, item);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.Cast<MeasurementAddViewModel>().ToArray())
                    {
                        RemoveMeasurement(category, item);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset notification carries no item lists, so the whole expander is emptied
                    // and hidden.
                    ResetMeasurements(category);
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ResetMeasurements(MeasurementCategory category)
        {
            var expander = SelectExpanderByCategory(category);
            // SelectExpanderByCategory throws for categories it does not know. The null checks
            // only cover an expander field that has not been assigned yet.
            expander?.ClearChildren();
            expander?.HideAndDisableShowAll();
        }

        /// <summary>
        /// Each of the six categories maps to its own expander field, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private SubViewExpander SelectExpanderByCategory(MeasurementCategory category) =>
            category switch
            {
                MeasurementCategory.Basic => _measurementsBasicExpander,
                MeasurementCategory.Spectrum => _measurementsSpectrumExpander,
                MeasurementCategory.Amplitude => _measurementsAmplitudeExpander,
                MeasurementCategory.Time => _measurementsTimeExpander,
                MeasurementCategory.MultiChannel => _measurementsMultiChannelExpander,
                MeasurementCategory.Power => _measurementsPowerExpander,
                _ => throw new ArgumentOutOfRangeException(nameof(category), category, null)
            };

        private void AddMeasurement(MeasurementCategory category, ViewModelBase measurement)
        {
            var expander = SelectExpanderByCategory(category);
            if (expander == null)
                return;

            // HasChildren is read before adding, so the expander is re-shown only on the
            // transition from empty to one item. Adding to an expander that already holds 3 items
            // leaves its visibility as it was.
            var initializedExpander = expander.HasChildren;
            expander.AddChild(measurement);

            if (!initializedExpander)
                expander.ShowAndEnableShowAll();
        }

        private void RemoveMeasurement(MeasurementCategory category, ViewModelBase measurement)
        {
            var expander = SelectExpanderByCategory(category);
            if (expander == null)
                return;

            expander.RemoveChild(measurement);
            // Once the last item is removed, the expander is hidden, matching the show step in
            // AddMeasurement.
            if (!expander.HasChildren)
                expander.HideAndDisableShowAll();
        }


        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// OrderBy sorts ascending and is stable: sort orders 3, 1, 1 become 1, 1, 3, with the two
        /// tied items kept in their original relative order.
        /// </summary>
        internal static MeasurementAddViewModel[] SortMeasurements(EventSourceCollection<MeasurementAddViewModel> collection)
        {
            return collection.OrderBy(vm => vm.MeasurementSortOrder).ToArray();
        }
        
        private void OnAmplitudeMeasurementApplicabilityChanged(bool applicable)
        {
            // The applicability flag sets Visible directly, independent of how many items the
            // expander holds.
            _measurementsAmplitudeExpander.Visible = applicable;
        }
        
        private void OnSpectrumMeasurementApplicabilityChanged(bool applicable)
        {
            _measurementsSpectrumExpander.Visible = applicable;
        }

        private void OnPowerMeasurementApplicabilityChanged(bool applicable)
        {
            _measurementsPowerExpander.Visible = applicable;
        }
    }
}
