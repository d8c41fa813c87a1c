/*
 * Shows two lists of math channel tiles, library and loaded, above a fixed panel with scale and
 * offset steppers and add, edit and delete buttons, all inside a SliderLayout. The constructor
 * builds widgets, binds them to MathChannelCollectionsViewModel, sets visibilities, applies CSS
 * and then calls Invalidate. That order matters because each step uses widgets that the earlier
 * ones create. Change events from both view model lists feed one handler, which adds, removes or
 * clears tile widgets in the matching container and records them in a shared channel-to-widget
 * map. After the first size allocation the view scrolls to the first selected tile, and disposing
 * unhooks the events and disposes every tile and owned object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.OptionPanelButton;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.ReferenceWaveforms;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels;

namespace GarraRioViews
{
    internal sealed class MathLibraryOptionsPanelView2 : Gtk.VBox
    {
        /// <summary>
        /// Source of both channel collections, the scale and offset values and ranges, and the
        /// commands that the buttons and steppers invoke.
        /// </summary>
        private readonly MathChannelCollectionsViewModel _viewModel;
        
        /// <summary>
        /// Holds one tile per library channel; hidden while that collection is empty.
        /// </summary>
        private Gtk.VBox _librarySelectionContainer;
        private Gtk.Label _loadedMathChannelsLabel;
        /// <summary>
        /// Row with the loaded-channels caption and help button; shown only while loaded channels
        /// exist, and its top margin depends on whether library channels are shown too.
        /// </summary>
        private Gtk.HBox _loadedMathChannelLabelContainer;
        private Gtk.VBox _loadedMathChannelContainer;
        
        private ContextHelpButton _contextHelpButton;

        private LabelledPlusMinusValueBox<MathChannelCollectionsViewModel> _scaleInput;
        private LabelledPlusMinusValueBox<MathChannelCollectionsViewModel> _offsetInput;
        private Gtk.Button _createChannelButton;
        private Gtk.Button _editChannelButton;
        private Gtk.Button _deleteChannelButton;

        private Gtk.Box _divider;

        private Gtk.VBox _bottomPanel;

        /// <summary>
        /// Its slider visibility follows whether either collection has channels.
        /// </summary>
        private SliderLayout _selectableTileLayout;
        /// <summary>
        /// False until the first OnSizeAllocated call, so the scroll to the selected tile happens
        /// only once.
        /// </summary>
        private bool _hasAllocated;
        private SliderHostScroller _contentWrapper;

        private Gtk.VBox _contentVBox;

        /// <summary>
        /// A verbatim, non-interpolated string, so the doubled braces reach ThemeCssProvider as
        /// written; the .divider rule draws a one-pixel top border.
        /// </summary>
        private const string DividerCss =
        @"
@define-color divider_color {{SeparatorColor}};

.divider {
  border-top: 1px solid @divider_color;
}
";
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Guards _libraryTiles during clears, removals and disposal.
        /// </summary>
        private readonly object _tileLock = new object();
        /// <summary>
        /// Maps each channel view model to its tile across both containers; OnSizeAllocated uses it
        /// to find the selected tile, and Dispose uses it to dispose every tile.
        /// </summary>
        private readonly Dictionary<MathLibraryChannelViewModel, Gtk.Widget> _libraryTiles = new Dictionary<MathLibraryChannelViewModel, Gtk.Widget>();

        [IoCConstructor]
        public MathLibraryOptionsPanelView2(MathChannelCollectionsViewModel viewModel)
        {
            _viewModel = viewModel;

            // Bindings need _scaleInput, _offsetInput and the buttons, visibility updates need the
            // containers and the slider layout, and CSS needs the label and divider, and all of
            // these are created here.
            InitialiseControls();
            InitialiseBindings();
            UpdateWidgetVisibilities();
            InitialiseCss();

            // Called only once all bindings and collection handlers are attached.
            _viewModel.Invalidate();
        }

        private void InitialiseCss()
        {
            var cssProvider = new ThemedCssProvider();
            // Owned by the composite and disposed with the view.
            _compositeDisposable.Add(cssProvider);
            
            cssProvider.ThemeWidget(_loadedMathChannelsLabel);

            var separatorThemedCssProvider = new ThemeCssProvider(DividerCss, null);

            separatorThemedCssProvider.ThemeWidget(_divider, "divider", false);
        }

        private void InitialiseControls()
        {
            Name = "MathLibraryOptionsPanelView";
            
            _contentWrapper = new SliderHostScroller();
                
            // InitialiseLibraryTileLayout runs first and sets _contentVBox, which OnSizeAllocated
            // later passes to the scroller.
            _selectableTileLayout = new SliderLayout(
                InitialiseLibraryTileLayout(),
                InitialiseLoadedChannelTileLayout(),
                _contentWrapper);

            _compositeDisposable.Add(_selectableTileLayout);

            Add(_selectableTileLayout);
        }

        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            // The base call comes first, so the allocation is applied before any scrolling.
            base.OnSizeAllocated(allocation);

            if (!_hasAllocated)
            {
                // With several selected channels, only the first one found in the map is used; if
                // none is selected, nothing scrolls.
                var firstSelected =  _libraryTiles.Keys.FirstOrDefault(x => x.Selected);

                if (firstSelected != null)
                {
                    var widget = _libraryTiles[firstSelected];

                    // A hidden tile is not scrolled to.
                    if (widget.Visible)
                    {
                        _contentWrapper?.ScrollToWidgets(new[] { widget }, _contentVBox, 10);
                    }
                }
            }

            // Set on every allocation, but only the first one reads it as false.
            _hasAllocated = true;
        }

        /// <summary>
        /// Stacks, top to bottom, the library tile container, the caption row with its help button,
        /// and the loaded tile container, and returns the stack as the slider's scrolling content.
        /// </summary>
        private Gtk.Container InitialiseLibraryTileLayout()
        {
            _contentVBox = new Gtk.VBox
            {
                MarginTop = 10,
                MarginBottom = 10
            };

            var tileLayout = new Gtk.HBox
            {
                MarginBottom = 2
            };

            _librarySelectionContainer = new Gtk.VBox
            {
                Spacing = 5
            };

            // The library container expands to take spare height; the caption row and loaded
            // container are packed without expanding.
            _contentVBox.PackStart(_librarySelectionContainer, true, true, 0);
            _loadedMathChannelsLabel = CreateLabel();

            tileLayout.PackStart(_loadedMathChannelsLabel, false, false, 0);

            _contentVBox.PackStart(tileLayout, false, false, 0);
            
            _contextHelpButton = new ContextHelpButton("ContextHelp.MathLibraryLoadedItemFlow", "IconsImages.General_InfoButton_alpha_40x40")
            {
                MarginLeft = 8,
                MarginBottom = 5,
                Valign = Gtk.Align.End,
                Vexpand = false,
                Hexpand = false
            };

            _compositeDisposable.Add(_contextHelpButton);

            tileLayout.PackStart(_contextHelpButton, false, false, 0);

            // Kept so that UpdateWidgetVisibilities can hide this row and set its top margin.
            _loadedMathChannelLabelContainer = tileLayout;

            _loadedMathChannelContainer = new Gtk.VBox
            {
                Spacing = 5
            };
            
            _contentVBox.PackStart(_loadedMathChannelContainer, false, false, 0);
            
            return _contentVBox;
        }

        /// <summary>
        /// Text is not set here; InitialiseBindings localises it.
        /// </summary>
        private static Gtk.Label CreateLabel()
        {
            var label = new Gtk.Label
            {
                Valign = Gtk.Align.Start,
                Halign = Gtk.Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
                MarginLeft = 10
            };

            return label;
        }

        /// <summary>
        /// Builds the fixed lower panel: the scale stepper, the offset stepper with 15-pixel
        /// margins above and below, a divider, and a three-column grid of add, edit and delete
        /// buttons, all wrapped in an EventBox.
        /// </summary>
        private Gtk.Widget InitialiseLoadedChannelTileLayout()
        {
            _bottomPanel = new Gtk.VBox
            {
                MarginLeft = 10,
                MarginRight = 10
            };

            _scaleInput = InitialisePlusMinusItem(
                vm => vm.Scale,
                vm => vm.ScaleRange,
                _viewModel.ScaleDownCommand,
                _viewModel.ScaleUpCommand);

            _bottomPanel.PackStart(_scaleInput, false, false, 0);

            _offsetInput = InitialisePlusMinusItem(
                vm => vm.Offset,
                vm => vm.OffsetRange,
                _viewModel.OffsetDownCommand,
                _viewModel.OffsetUpCommand);

            _offsetInput.MarginTop = 15;
            _offsetInput.MarginBottom = 15;

            _bottomPanel.PackStart(_offsetInput, false, false, 0);

            // ColumnHomogeneous gives the three buttons equal widths.
            var controlGrid = new Gtk.Grid {ColumnHomogeneous = true, Halign = Gtk.Align.Fill,  Valign = Gtk.Align.Start, Vexpand = false};

            _createChannelButton = CreateButton("CommonTerms.Add", "IconsImages.ManageOptions_Add_alpha_216x136");
            _editChannelButton = CreateButton("CommonTerms.Edit", "IconsImages.ManageOptions_Edit_alpha_216x136");
            _deleteChannelButton = CreateButton("CommonTerms.Delete", "IconsImages.ManageOptions_Delete_alpha_216x136");
            
            controlGrid.Attach(_createChannelButton, 0, 0, 1, 1);
            controlGrid.Attach(_editChannelButton, 1, 0, 1, 1);
            controlGrid.Attach(_deleteChannelButton, 2, 0, 1, 1);

            _divider = new Gtk.Box(Gtk.Orientation.Horizontal, 0)
            {
                Halign = Gtk.Align.Fill,
                Hexpand = true,
                HeightRequest = 5,
                WidthRequest = controlGrid.WidthRequest
            };

            _bottomPanel.PackStart(_divider, false, false, 0);

            _bottomPanel.PackStart(controlGrid, false, false, 0);

            var eventBox = new Gtk.EventBox();
            eventBox.Add(_bottomPanel);

            return eventBox;
        }

        /// <summary>
        /// Shared builder for the scale and offset rows: binds the value and range expressions on
        /// _viewModel together with the given decrease and increase commands, registers the box for
        /// disposal, and fixes the caption spacing and a 126-pixel stepper width.
        /// </summary>
        private LabelledPlusMinusValueBox<MathChannelCollectionsViewModel> InitialisePlusMinusItem(
            System.Linq.Expressions.Expression<Func<MathChannelCollectionsViewModel, Velbebex.Common.Types.Engineering.EngineeringNumber>> headerExpression,
            System.Linq.Expressions.Expression<Func<MathChannelCollectionsViewModel, Velbebex.Common.Types.Ranges.Range<Velbebex.Common.Types.Engineering.EngineeringNumber>>> rangeExpression,
            System.Windows.Input.ICommand decreaseCommand,
            System.Windows.Input.ICommand increaseCommand)
        {
            var group = new LabelledPlusMinusValueBox<MathChannelCollectionsViewModel>(
                false,
                0,
                _viewModel,
                headerExpression,
                rangeExpression,
                decreaseCommand,
                increaseCommand);
            
            _compositeDisposable.Add(group);

            group.CaptionLabel.MarginBottom = 6;
            group.PlusMinusGroup.WidthRequest = 126;

            return group;
        }

        private Gtk.Button CreateButton(string buttonTextCode, string imageDirectory)
        {
            var button = new ThemedImageLabelButton(
                buttonTextCode,
                imageDirectory,
                Gtk.PositionType.Bottom,
                false,
                Dimensions.ImageButtonSize.Width,
                Dimensions.ImageButtonSize.Height,
                Gtk.Align.Center,
                Gtk.Align.Center);
            
            // Each button is registered for disposal with the view.
            _compositeDisposable.Add(button);

            return button;
        }

        private void InitialiseBindings()
        {
            _compositeDisposable.Add(_loadedMathChannelsLabel.Localize(() => _loadedMathChannelsLabel.Text, "MathsChannels.LibraryLoaded"));
            _compositeDisposable.Add(_scaleInput.CaptionLabel.Localize("ReferenceWaveforms.VerticalScale"));
            _compositeDisposable.Add(_offsetInput.CaptionLabel.Localize("ReferenceWaveforms.VerticalOffset"));
            // The Sensitive property of both steppers is tied to ScaleAndOffsetEnabled.
            _compositeDisposable.Add(_offsetInput.AttachPropertyUp(_viewModel, () => _offsetInput.Sensitive, () => (object)_viewModel.ScaleAndOffsetEnabled));
            _compositeDisposable.Add(_scaleInput.AttachPropertyUp(_viewModel, () => _scaleInput.Sensitive, () => (object)_viewModel.ScaleAndOffsetEnabled));

            // Each button is attached to its view model command through AttachObserver.
            _compositeDisposable.Add(_createChannelButton.AttachObserver(_viewModel.CreateNewMathChannelCommand));
            _compositeDisposable.Add(_editChannelButton.AttachObserver(_viewModel.EditMathChannelCommand));
            _compositeDisposable.Add(_deleteChannelButton.AttachObserver(_viewModel.DeleteMathChannelCommand));

            // Handlers are attached before the initial fill and removed in Dispose.
            _viewModel.LibraryMathChannels.CollectionChanged += OnCollectionChanged;
            _viewModel.LoadedMathChannels.CollectionChanged += OnLoadedCollectionChanged;
            
            // Builds tiles for channels already present; both calls add to _libraryTiles, so a
            // channel in both lists would make Dictionary.Add throw on the second call.
            UpdateCollection(_librarySelectionContainer, _viewModel.LibraryMathChannels);
            UpdateCollection(_loadedMathChannelContainer, _viewModel.LoadedMathChannels);
        }

        /// <summary>
        /// Common handler for both lists. Visibility is refreshed from the current counts first,
        /// and then tiles are added, removed or cleared in the container passed in. Replace and
        /// Move change no widgets, and any other action throws ArgumentOutOfRangeException.
        /// </summary>
        private void CollectionChanged(Gtk.VBox viewContainer, NotifyCollectionChangedEventArgs arg)
        {
            UpdateWidgetVisibilities();

            switch (arg.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    UpdateCollection(viewContainer, arg.NewItems.Cast<MathLibraryChannelViewModel>());
                    // ShowAll follows each change so that newly packed tiles are shown.
                    ShowAll();
                    break;
                }

                case NotifyCollectionChangedAction.Remove:
                {
                    RemoveWidgets(viewContainer, arg.OldItems.Cast<MathLibraryChannelViewModel>());
                    ShowAll();
                    break;
                }

                case NotifyCollectionChangedAction.Reset:
                {
                    // Every tile in the container is removed, without reading OldItems.
                    ClearContainers(viewContainer);
                    ShowAll();
                    break;
                }

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    break;

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// Removes and disposes every MathLibraryChannelView in the container and drops each map
        /// entry whose value is that widget, matched by reference; children of other types stay.
        /// </summary>
        private void ClearContainers(Gtk.VBox viewContainer)
        {
            lock (_tileLock)
            {
                var mathLibraryTileViews =
                    viewContainer.Children.OfType<MathLibraryChannelView>().ToArray();

                foreach (var widget in mathLibraryTileViews)
                {
                    viewContainer.Remove(widget);

                    // Reverse lookup by reference, since only the widget is known here; ToArray
                    // collects the keys before the dictionary is changed.
                    var staleChannels = _libraryTiles
                        .Where(pair => ReferenceEquals(pair.Value, widget))
                        .Select(pair => pair.Key)
                        .ToArray();

                    foreach (var staleChannel in staleChannels)
                    {
                        _libraryTiles.Remove(staleChannel);
                    }

                    widget.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates, packs and records one tile per channel, appending it at the end of the
        /// container; Dictionary.Add throws for a channel that is already mapped.
        /// </summary>
        private void UpdateCollection(Gtk.Box viewContainer, IEnumerable<MathLibraryChannelViewModel> channels)
        {
            foreach (var channel in channels)
            {
                var libraryTileView = new MathLibraryChannelView(channel)
                {
                    Halign = Gtk.Align.Fill,
                    
                    Hexpand = true,
                    MarginRight = 1
                };

                viewContainer.PackStart(libraryTileView, true, true, 0);
                
                _libraryTiles.Add(channel, libraryTileView);
            }
        }

        /// <summary>
        /// For each channel, finds the tile whose ViewModel is that same instance, removes it from
        /// the container and the map, and disposes it; channels with no tile are skipped.
        /// </summary>
        private void RemoveWidgets(Gtk.Container viewContainer, IEnumerable<MathLibraryChannelViewModel> channels)
        {
            lock (_tileLock)
            {
                // Snapshot of the children, taken once before any removal.
                var libraryTileViews =
                    viewContainer.Children.OfType<MathLibraryChannelView>().ToArray();

                foreach (var channel in channels)
                {
                    var widget = libraryTileViews
                        .FirstOrDefault(x => ReferenceEquals(x.ViewModel, channel));

                    if (widget != null)
                    {
                        viewContainer.Remove(widget);
                        _libraryTiles.Remove(channel);
                        widget.Dispose();
                    }
                }
            }
        }

        private void OnLoadedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged(_loadedMathChannelContainer, e);
        }

        private void UpdateWidgetVisibilities()
        {
            // Example: three library channels and no loaded ones give true and false, so the
            // library list shows, the loaded caption and list hide, and the slider stays visible.
            var libraryMathChannelsHasMembers = _viewModel.LibraryMathChannels.Count > 0;
            var loadedMathChannelsHasMembers = _viewModel.LoadedMathChannels.Count > 0;

            if (libraryMathChannelsHasMembers)
            {
                _librarySelectionContainer.ShowAndEnableShowAll();
            }
            else
            {
                _librarySelectionContainer.HideAndDisableShowAll();
            }

            if (loadedMathChannelsHasMembers)
            {
                _loadedMathChannelLabelContainer.ShowAndEnableShowAll();

                _loadedMathChannelContainer.ShowAndEnableShowAll();

                // A 12-pixel margin separates the loaded caption from library tiles above it; with
                // no library tiles the caption sits at the top with 0.
                _loadedMathChannelLabelContainer.MarginTop = libraryMathChannelsHasMembers ? 12 : 0;
            }
            else
            {
                _loadedMathChannelLabelContainer.HideAndDisableShowAll();

                _loadedMathChannelContainer.HideAndDisableShowAll();
            }

            var isChannelInCollection = libraryMathChannelsHasMembers || loadedMathChannelsHasMembers;

            ShowAndHideTileLayouts(isChannelInCollection);
        }

        /// <summary>
        /// With no channels in either list, the slider is hidden and the layout gets a 10-pixel top
        /// margin; with channels, the bottom panel gets 5 pixels above it instead.
        /// </summary>
        private void ShowAndHideTileLayouts(bool isChannelInCollection)
        {
            if (isChannelInCollection)
            {
                _selectableTileLayout.SliderVisible = true;
                _selectableTileLayout.MarginTop = 0;

                _bottomPanel.MarginTop = 5;
            }
            else
            {
                _selectableTileLayout.SliderVisible = false;
                _selectableTileLayout.MarginTop = 10;
                
                _bottomPanel.MarginTop = 0;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged(_librarySelectionContainer, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooked first, so no late collection event adds or removes tiles during
                // teardown.
                _viewModel.LibraryMathChannels.CollectionChanged -= OnCollectionChanged;

                _viewModel.LoadedMathChannels.CollectionChanged -= OnLoadedCollectionChanged;

                lock (_tileLock)
                {
                    // Disposes the tiles of both containers through the map, then clears it.
                    foreach (Gtk.Widget widget in _libraryTiles.Values)
                    {
                        widget.Dispose();
                    }

                    _libraryTiles.Clear();
                }

                // Releases the bindings, buttons, steppers, help button, slider layout and the
                // themed CSS provider.
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
