/*
 * Builds a collapsible floating zoom panel and keeps it in step with a ZoomOverviewViewModel. The
 * constructor creates two layouts and the Restored and Collapsed events switch which one is shown.
 * The full layout has horizontal and vertical zoom sliders, a graph area and tool buttons, and the
 * compact strip has a single slider. View-model properties flow down through AttachMethodUp
 * handlers that move sliders, set labels, redraw the image and change cursors. Slider moves,
 * button clicks and mouse input flow up as ZoomX/ZoomY assignments and command executions. Size
 * changes are pushed to the view model in the background, and subscriptions and owned widgets are
 * collected in _cleanup for disposal.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gdk;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Mouse;
using Velbebex.Interfaces.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Converters;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.Graph;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using EventType = Gdk.EventType;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRioViews
{
    /// <summary>
    /// The content grid stacks both layouts in one column, and after each Restored or Collapsed
    /// event one of them is shown and the other hidden.
    /// </summary>
    internal sealed class ZoomOverviewView : FloatingPanel
    {
        /// <summary>
        /// Holds the owned widgets, the CSS provider, the localization and property subscriptions
        /// and the binding specs, so disposing it in Dispose releases them together.
        /// </summary>
        private readonly CompositeDisposable _cleanup = new CompositeDisposable();
        /// <summary>
        /// Guards the size comparison and the background resize request in OnSizeAllocated, which
        /// is the only place it is taken.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ZoomOverviewViewModel _vm;
        /// <summary>
        /// Full layout with the sliders, graph area and controls, shown when the panel is restored.
        /// </summary>
        private Widget _partialCircuit;
        /// <summary>
        /// Compact layout, shown when the panel is collapsed.
        /// </summary>
        private Widget _partialPointer;
        /// <summary>
        /// Last allocated size, so OnSizeAllocated can ignore repeated allocations whose dimensions
        /// have not changed.
        /// </summary>
        private int _width;
        private int _height;
        private GraphArea _graphArea;
        private UpDownSlider _horizontalSlider;
        private UpDownSlider _verticalSlider;
        private Grid _controlBox;
        private Button _undoButton;
        private Button _resetButton;
        private ContextHelpButton _contextHelpButton;
        /// <summary>
        /// Collapsed-strip counterparts of the horizontal slider and the undo/reset buttons, wired
        /// to the same view-model members so both layouts act alike.
        /// </summary>
        private UpDownSlider _collapsedSlider;
        private Button _collapsedUndoButton;
        private Button _collapsedResetButton;
        /// <summary>
        /// Same grid that CreatePartialCircuitWidget returns, kept so its cursor can be reset when
        /// the panel is shown.
        /// </summary>
        private Widget _overviewGrid;
        /// <summary>
        /// Show the current Y and X zoom as text prefixed with x, replaced by HandleZoomY and
        /// HandleZoomX.
        /// </summary>
        private Label _verticalValue;
        private Label _horizontalValue;

        /// <summary>
        /// CreateWidget must run first because every Attach method reads the widget fields it
        /// fills. Invalidate runs last, so any notifications it raises find the handlers already
        /// attached.
        /// </summary>
        public ZoomOverviewView(ZoomOverviewViewModel viewModel,
                                ZOrderControlManager zOrderControlManager)
            : base(zOrderControlManager, 1)
        {
            _vm = viewModel;
            CreateWidget();
            AttachViewModelEvents();
            AttachDisplayBindings();
            AttachControlEvents();
            AttachBindings();
            AttachBindingsVertical();
            AttachConverters(true);
            _vm.Invalidate();
        }

        /// <summary>
        /// Resolved once when the type is first used and shared by all instances; OnSizeAllocated
        /// uses it to run the Size update in the background.
        /// </summary>
        private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Stacks the full layout above the compact one in a single-column grid, then turns on
        /// grabbing and collapsing. Themed CSS is applied last because it styles labels created by
        /// the layout builders.
        /// </summary>
        private void CreateWidget()
        {
            _partialCircuit = CreatePartialCircuitWidget();
            _partialPointer = CreatePartialPointerWidget();

            Grid grid = new Grid();
            grid.Attach(_partialCircuit, 0, 0, 1, 1);
            grid.Attach(_partialPointer, 0, 1, 1, 1);

            ContentBox.Child = grid;
            GrabBoxesEnabled = true;
            Collapsible = true;

            AttachThemedCss();
        }

        /// <summary>
        /// Builds the full layout as a grid: the vertical slider sits in column 0 and the graph
        /// area in column 1 on row 0, with the control box spanning both columns on row 1. The
        /// control box holds the horizontal slider on its first row. On its second row, the
        /// zoom-value labels and the tool buttons share the same cells.
        /// </summary>
        private Widget CreatePartialCircuitWidget()
        {
            // Size the panel takes when restored.
            RestoredWidth = 285;
            RestoredHeight = 200;

            var stackedLabels = new VBox
                                    {
                                        WidthRequest = 26,
                                        MarginTop = 4,
                                        Hexpand = false,
                                        Vexpand = false
                                    };

            // Each owned widget goes into _cleanup so it is disposed with the view.
            _cleanup.Add(stackedLabels);

            // Both labels read x1 until HandleZoomY and HandleZoomX set the real values.
            _verticalValue = new Label("x1")
            {
                Halign = Align.Start,
                MarginLeft = 8
            };

            _cleanup.Add(_verticalValue);

            _horizontalValue = new Label("x1")
            {
                Halign = Align.Start,
                MarginLeft = 8
            };

            _cleanup.Add(_horizontalValue);

            stackedLabels.PackStart(_verticalValue, true, true, 0);
            stackedLabels.PackStart(_horizontalValue, true, true, 0);

            var buttonPanel = new ButtonPanel<ZoomOverviewViewModel>(_vm)
                                  {
                                      Hexpand = true,
                                      Vexpand = false,
                                      Valign = Align.Center
                                  };

            _cleanup.Add(buttonPanel);

            // The ButtonPanel creates each tool button with its view-model command and a selector
            // for the flag tied to that tool.
            Button marqueeButton = buttonPanel.CreateButton(_vm.ZoomMarquee,
                                                            vm => vm.IsZoomMarquee,
                                                            "IconsImages.Zoom_MarqueeTool_alpha_104x64",
                                                            -1,
                                                            true,
                                                            false,
                                                            -1,
                                                            17,
                                                            false,
                                                            true);
            marqueeButton.HeightRequest = 22;
            marqueeButton.WidthRequest = 32;
            marqueeButton.Hexpand = true;

            Button pointerButton = buttonPanel.CreateButton(_vm.Pointer,
                                                            vm => vm.IsPointer,
                                                            "IconsImages.Zoom_PanTool_alpha_104x64",
                                                            -1,
                                                            false,
                                                            true,
                                                            -1,
                                                            17,
                                                            false,
                                                            true);
            pointerButton.HeightRequest = 22;
            pointerButton.WidthRequest = 32;
            pointerButton.Hexpand = true;

            _undoButton = new ThemedImageButton("IconsImages.Zoom_Undo_alpha_104x64",
                                                false,
                                                -1,
                                                17,
                                                Align.Center,
                                                Align.Center)
            {
                WidthRequest = 32,
                HeightRequest = 22,
                Valign = Align.Center,
                Hexpand = false,
                Vexpand = false,
                Rounded = true
            };

            _cleanup.Add(_undoButton);

            _resetButton = new ThemedImageButton("IconsImages.Zoom_ResetView_alpha_104x64",
                                                 false,
                                                 -1,
                                                 17,
                                                 Align.Center,
                                                 Align.Center)
            {
                WidthRequest = 32,
                HeightRequest = 22,
                Valign = Align.Center,
                Hexpand = false,
                Vexpand = false,
                Rounded = true
            };

            _cleanup.Add(_resetButton);

            _contextHelpButton = new ContextHelpButton("ContextHelp.ZoomOverview",
                                                       "IconsImages.General_InfoButton_alpha_40x40",
                                                       "")
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Vexpand = false,
                Hexpand = false
            };

            _cleanup.Add(_contextHelpButton);

            var buttonBox = new HBox
            {
                Halign = Align.Center,
                MarginLeft = 30
            };

            _cleanup.Add(buttonBox);

            buttonBox.PackStart(buttonPanel, false, false, 0);
            // Empty boxes act as spacers: 10 pixels of padding before undo, and a 5-pixel margin
            // before the help button.
            buttonBox.PackStart(new Box(Orientation.Horizontal, 0), false, false, 10);
            buttonBox.PackStart(_undoButton, false, false, 0);
            buttonBox.PackStart(_resetButton, false, false, 0);
            buttonBox.PackStart(new Box(Orientation.Horizontal, 0) { MarginLeft = 5 }, false, false, 0);
            buttonBox.PackStart(_contextHelpButton, false, false, 0);

            // The slider's minus and plus buttons are given ZoomOutX and ZoomInX.
            _horizontalSlider = new UpDownSlider(Orientation.Horizontal, _vm.ZoomOutX, _vm.ZoomInX)
            {
                Hexpand = true,
                Vexpand = false,
                Halign = Align.Fill,
                Valign = Align.Center,
                MarginLeft = 30
            }; 
            
            _cleanup.Add(_horizontalSlider);
            
            // Value changes write ZoomX back to the view model. Releasing the mouse button on the
            // slider runs ZoomSliderButtonRelease.
            _horizontalSlider.Slider.RoundDigits = 6;
            _horizontalSlider.Slider.ValueChanged += UpDownSliderValueChanged;
            _horizontalSlider.Slider.ButtonReleaseEvent += UpDownSliderOnButtonReleaseEvent;

            _controlBox = new Grid
                              {
                                  MarginBottom = 5,
                                  MarginRight = 11,
                                  Vexpand = false,
                                  Hexpand = true,
                                  Valign = Align.Fill,
                                  Halign = Align.Fill
                              };

            _controlBox.Attach(_horizontalSlider, 0, 0, 2, 1);
            _controlBox.Attach(stackedLabels, 0, 1, 1, 1);
            _controlBox.Attach(buttonBox, 0, 1, 2, 1);

            _graphArea = new GraphArea
                             {
                                 Hexpand = true,
                                 Vexpand = true
                             };

            _cleanup.Add(_graphArea);
            // Enables every event type on the graph area so pointer input over it is delivered.
            _graphArea.AddEvents((int)EventMask.AllEventsMask);

            _verticalSlider = new UpDownSlider(Orientation.Vertical, _vm.ZoomOutY, _vm.ZoomInY)
                                  {
                                      Vexpand = true,
                                      Valign = Align.Fill,
                                      MarginTop = 8,
                                      MarginLeft = 8
                                  };

            _cleanup.Add(_verticalSlider);

            _verticalSlider.Slider.RoundDigits = 6;
            _verticalSlider.Slider.ValueChanged += VerticalSliderOnValueChanged;
            _verticalSlider.Slider.ButtonReleaseEvent += UpDownSliderOnButtonReleaseEvent;

            Grid g2 = new Grid();
            _cleanup.Add(g2);

            g2.Attach(_verticalSlider, 0, 0, 1, 1);
            g2.Attach(_controlBox, 0, 1, 2, 1);
            g2.Attach(_graphArea, 1, 0, 1, 1);

            _overviewGrid = g2;

            return g2;
        }

        /// <summary>
        /// Builds the compact strip: tool buttons at the start, the horizontal slider filling the
        /// middle, and undo and reset packed from the end.
        /// </summary>
        private Widget CreatePartialPointerWidget()
        {
            var partialPointer = new HBox
                          {
                              Valign = Align.Center,
                              Margin = 6
                          };

            // Size the panel takes when collapsed.
            CollapsedWidth = 285;
            CollapsedHeight = 30;

            var buttonPanel = new ButtonPanel<ZoomOverviewViewModel>(_vm)
                                  {
                                      Hexpand = false,
                                      Valign = Align.Center
                                  };

            Button marqueeButton = buttonPanel.CreateButton(_vm.ZoomMarquee,
                                                            vm => vm.IsZoomMarquee,
                                                            "IconsImages.Zoom_MarqueeTool_alpha_104x64",
                                                            -1,
                                                            true,
                                                            false,
                                                            -1,
                                                            17,
                                                            false,
                                                            true);
            marqueeButton.HeightRequest = 22;
            marqueeButton.WidthRequest = 32;
            marqueeButton.Hexpand = true;

            Button pointerButton = buttonPanel.CreateButton(_vm.Pointer,
                                                            vm => vm.IsPointer,
                                                            "IconsImages.Zoom_PanTool_alpha_104x64",
                                                            -1,
                                                            false,
                                                            true,
                                                            -1,
                                                            17,
                                                            false,
                                                            true);
            pointerButton.HeightRequest = 22;
            pointerButton.WidthRequest = 32;
            pointerButton.Hexpand = true;

            _collapsedSlider = new UpDownSlider(Orientation.Horizontal, _vm.ZoomOutX, _vm.ZoomInX)
                                  {
                                      Valign = Align.Center,
                                      MarginLeft = 6,
                                      MarginRight = 6
                                  };

            _collapsedSlider.Slider.RoundDigits = 6;
            _collapsedSlider.Slider.ValueChanged += UpDownSliderValueChanged;
            _collapsedSlider.Slider.ButtonReleaseEvent += UpDownSliderOnButtonReleaseEvent;

            _cleanup.Add(_collapsedSlider);

            _collapsedUndoButton = new ThemedImageButton("IconsImages.Zoom_Undo_alpha_104x64",
                                                         false,
                                                         -1,
                                                         17,
                                                         Align.Center,
                                                         Align.Center)
                              {
                                  WidthRequest = 32,
                                  HeightRequest = 22,
                                  Valign = Align.Center,
                                  Hexpand = false,
                                  Vexpand = false,
                                  Rounded = true
                              };

            _cleanup.Add(_collapsedUndoButton);

            _collapsedResetButton = new ThemedImageButton("IconsImages.Zoom_ResetView_alpha_104x64",
                                                          false,
                                                          -1,
                                                          17,
                                                          Align.Center,
                                                          Align.Center)
                               {
                                   WidthRequest = 32,
                                   HeightRequest = 22,
                                   Valign = Align.Center,
                                   Hexpand = false,
                                   Vexpand = false,
                                   Rounded = true
                               };

            _cleanup.Add(_collapsedResetButton);

            partialPointer.PackStart(buttonPanel, false, false, 0);
            // PackEnd puts the first packed child at the far end, so reset ends up rightmost with
            // undo to its left.
            partialPointer.PackEnd(_collapsedResetButton, false, false, 0);
            partialPointer.PackEnd(_collapsedUndoButton, false, false, 0);
            // Packed with expand and fill so the slider takes the space left between the button
            // groups.
            partialPointer.PackStart(_collapsedSlider, true, true, 0);

            return partialPointer;
        }

        private void AttachThemedCss()
        {
            // The provider is disposed with _cleanup, and both value labels get the small-font
            // style.
            var provider = new ThemedCssProvider();
            _cleanup.Add(provider);
            provider.ThemeWidget(_verticalValue, "velbebex_small_font_size", false);
            provider.ThemeWidget(_horizontalValue, "velbebex_small_font_size", false);
        }

        private void AttachViewModelEvents()
        {
            // Keeps Title localized from the Toolbars.Zoom resource key.
            _cleanup.Add(this.Localize(() => Title, "Toolbars.Zoom"));
            // IsEnabled drives showing and hiding the panel through UpdateVisibility.
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, UpdateVisibility));
        }

        private void AttachControlEvents()
        {
            // Undo and reset in both layouts run the same commands.
            _cleanup.Add(_undoButton.AttachObserver(_vm.UndoZoom));
            _cleanup.Add(_resetButton.AttachObserver(_vm.ZoomOutFull));
            _cleanup.Add(_collapsedUndoButton.AttachObserver(_vm.UndoZoom));
            _cleanup.Add(_collapsedResetButton.AttachObserver(_vm.ZoomOutFull));
        }

        private void AttachDisplayBindings()
        {
            // Image changes redraw the graph area, and Cursor changes set the pointer shape.
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.Image, HandleImageUpdate));
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.Cursor, HandleCursorUpdate));
        }

        private void AttachBindings()
        {
            // ZoomX and MaxZoomX changes move and re-range both horizontal sliders. The specs
            // below pair each slider's value and ValueChanged stream with ZoomX, converting
            // through Converter.
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.ZoomX, HandleZoomX));
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.MaxZoomX, HandleMaxZoomX));

            var horizontalSliderBindingObservable =
                Observable.FromEventPattern<EventHandler, EventArgs>(add => _horizontalSlider.Slider.ValueChanged += add,
                                                                     remove => _horizontalSlider.Slider.ValueChanged -= remove);

            // One-way binding between this slider and ZoomX. ConvertUpFunc maps the view model's
            // EngineeringNumber to a slider position through ZoomSliderConverter.ConvertUp.
            var horizontalSpec = new BindingSpec<Scale, double>(_horizontalSlider.Slider,
                                                                () => _horizontalSlider.Slider.Value,
                                                                horizontalSliderBindingObservable,
                                                                _vm,
                                                                () => _vm.ZoomX,
                                                                BindingDirection.OneWay)
            {
                ConvertUpFunc = Converter
            };

            _cleanup.Add(horizontalSpec);


            var collapsedSliderBindingObservable =
                Observable.FromEventPattern<EventHandler, EventArgs>(add => _collapsedSlider.Slider.ValueChanged += add,
                                                                     remove => _collapsedSlider.Slider.ValueChanged -= remove);

            var collapsedSpec = new BindingSpec<Scale, double>(_collapsedSlider.Slider,
                                                               () => _collapsedSlider.Slider.Value,
                                                               collapsedSliderBindingObservable,
                                                               _vm,
                                                               () => _vm.ZoomX,
                                                               BindingDirection.OneWay)
            {
                ConvertUpFunc = Converter
            };

            _cleanup.Add(collapsedSpec);
        }

        /// <summary>
        /// Vertical counterpart of AttachBindings with a single slider. Its plus and minus buttons
        /// are also observed for ZoomInY and ZoomOutY.
        /// </summary>
        private void AttachBindingsVertical()
        {
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.ZoomY, HandleZoomY));
            _cleanup.Add(_vm.AttachMethodUp(() => _vm.MaxZoomY, HandleMaxZoomY));

            _cleanup.Add(_verticalSlider.PlusButton.AttachObserver(_vm.ZoomInY));
            _cleanup.Add(_verticalSlider.MinusButton.AttachObserver(_vm.ZoomOutY));

            var verticalSliderBindingObservable =
                Observable.FromEventPattern<EventHandler, EventArgs>(add => _verticalSlider.Slider.ValueChanged += add,
                                                                     remove => _verticalSlider.Slider.ValueChanged -= remove);

            var verticalSpec = new BindingSpec<Scale, double>(_verticalSlider.Slider,
                                                              () => _verticalSlider.Slider.Value,
                                                              verticalSliderBindingObservable,
                                                              _vm,
                                                              () => _vm.ZoomY,
                                                              BindingDirection.OneWay)
            {
                ConvertUpFunc = Converter
            };

            _cleanup.Add(verticalSpec);
        }

        /// <summary>
        /// Subscribes with true and unsubscribes with false, so Dispose can undo the constructor's
        /// wiring from the same list. Restored shows the full layout and Collapsed shows the
        /// compact one. Closed runs CloseOverview, and pointer motion is forwarded to the view
        /// model.
        /// </summary>
        private void AttachConverters(bool attach)
        {
            if (attach)
            {
                Restored += FirstSizeRender;
                Collapsed += LastSizeRender;
                Closed += Visibility;
                this.MotionNotifyEvent += LibraryGraphOnMotionNotifyEvent;
            }
            else
            {
                Restored -= FirstSizeRender;
                Collapsed -= LastSizeRender;
                Closed -= Visibility;
                this.MotionNotifyEvent -= LibraryGraphOnMotionNotifyEvent;
            }
        }

        /// <summary>
        /// Signature matches ConvertUpFunc. The target type is ignored, and a value that is not an
        /// EngineeringNumber reaches ConvertUp as null.
        /// </summary>
        private double Converter(Type type, object value)
        {
            return ZoomSliderConverter.ConvertUp(value as EngineeringNumber);
        }

        /// <summary>
        /// Returns without change for a null widget, or for one not yet realized and so without a
        /// GDK window. The cursor is created for this panel's display.
        /// </summary>
        private void UpdateCursor(Widget source, Cursors cursor)
        {
            if (source?.Window == null)
            {
                return;
            }

            source.Window.Cursor = CursorFactory.CreateCursor(Window.Display, cursor);
        }

        /// <summary>
        /// Restored state: full layout visible, compact strip hidden, grab boxes on.
        /// </summary>
        private void FirstSizeRender()
        {
            _partialCircuit.Visible = true;
            _partialPointer.Visible = false;
            GrabBoxesEnabled = true;
        }

        /// <summary>
        /// Collapsed state: full layout hidden, compact strip visible, grab boxes off.
        /// </summary>
        private void LastSizeRender()
        {
            _partialCircuit.Visible = false;
            _partialPointer.Visible = true;
            GrabBoxesEnabled = false;
        }

        /// <summary>
        /// The null-conditional skips the call when there is no view model, and the command gets no
        /// parameter.
        /// </summary>
        private void Visibility()
        {
            _vm?.CloseOverview.Execute(null);
        }


        /// <summary>
        /// Motion over the panel is forwarded with no button flags. Coordinates are truncated to
        /// whole pixels, so 12.7, 40.2 becomes 12, 40.
        /// </summary>
        private void LibraryGraphOnMotionNotifyEvent(object o, MotionNotifyEventArgs args)
        {
            Point p = new Point((int)args.Event.X, (int)args.Event.Y);
            _vm?.MouseEvent.Execute(new MouseInput(p, MouseButtons.None, 0));
        }

        /// <summary>
        /// Shared by the full and collapsed horizontal sliders. The sender tells which one moved,
        /// and its index is mapped back to a zoom value with ConvertBack.
        /// </summary>
        private void UpDownSliderValueChanged(object sender, EventArgs e)
        {
            Scale slide = sender as Scale;

            if (slide != null)
            {
                _vm.ZoomX = ZoomSliderConverter.ConvertBack(slide.Value);
            }
        }

        /// <summary>
        /// Vertical counterpart: maps the slider index back through ConvertBack into ZoomY.
        /// </summary>
        private void VerticalSliderOnValueChanged(object sender, EventArgs e)
        {
            Scale slide = sender as Scale;

            if (slide != null)
            {
                _vm.ZoomY = ZoomSliderConverter.ConvertBack(slide.Value);
            }
        }


        /// <summary>
        /// Shared by all three sliders so the view model learns when a drag ends.
        /// </summary>
        private void UpDownSliderOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            _vm.ZoomSliderButtonRelease.Execute(null);
        }


        /// <summary>
        /// Returns early when the panel already has the requested state or has no parent layout
        /// yet. When showing, ShowAll makes the children visible and cursors on both layouts reset
        /// to default. The panel then moves to the top, centered horizontally: a parent 1000 wide
        /// and a panel 285 wide give x = 500 - 142 = 358 by integer division.
        /// </summary>
        private void UpdateVisibility(bool visible)
        {
            if (visible == Visible || parentLayout == null)
            {
                return;
            }

            if (visible)
            {
                Visible = true;
                ShowAll();
                UpdateCursor(_overviewGrid, Cursors.Default);
                UpdateCursor(_partialPointer, Cursors.Default);
                int x = parentLayout.AllocatedWidth / 2 - AllocatedWidth / 2;
                parentLayout.Move(this, x, 0);
                return;
            }

            Visible = false;
        }


        /// <summary>
        /// Skips null images, a zero width or height in the view model's size, and calls made
        /// before the graph area exists.
        /// </summary>
        private void HandleImageUpdate(IImage image)
        {
            if (image == null || _vm.Size.Width == 0 || _vm.Size.Height == 0 || _graphArea == null)
            {
                return;
            }

            _graphArea.UpdateImage(image);
        }


        /// <summary>
        /// Sets the cursor on the panel and on the graph area; each call does nothing while its
        /// widget is unrealized.
        /// </summary>
        private void HandleCursorUpdate(Cursors cursor)
        {
            UpdateCursor(this, cursor);
            UpdateCursor(_graphArea, cursor);
        }


        /// <summary>
        /// A null value leaves the sliders and label unchanged. OneTwoFiveScaler turns the value
        /// into a slider index for both horizontal sliders. GTK raises ValueChanged when the value
        /// differs, so UpDownSliderValueChanged then writes ZoomX back through ConvertBack.
        /// </summary>
        private void HandleZoomX(EngineeringNumber value)
        {
            if (value == null)
            {
                return;
            }

            _horizontalSlider.Slider.Value = OneTwoFiveScaler.ScaleValueToIndex((double)value.Value);
            _collapsedSlider.Slider.Value = OneTwoFiveScaler.ScaleValueToIndex((double)value.Value);
            // The label shows the value formatted by EngineeringNumber with an x prefix.
            _horizontalValue.Text = "x" + value.ToString(1, true, true);
        }

        /// <summary>
        /// Maxima below 1 are ignored. Otherwise both horizontal sliders span from index 0 up to
        /// the index of the maximum.
        /// </summary>
        private void HandleMaxZoomX(double value)
        {
            if (value < 1)
            {
                return;
            }

            double maxScale = OneTwoFiveScaler.ScaleValueToIndex(value);
            _horizontalSlider.Slider.SetRange(0, maxScale);
            _collapsedSlider.Slider.SetRange(0, maxScale);
        }

        /// <summary>
        /// Vertical counterpart of HandleZoomX, updating the single vertical slider and its label.
        /// </summary>
        private void HandleZoomY(EngineeringNumber value)
        {
            if (value == null)
            {
                return;
            }

            _verticalSlider.Slider.Value = OneTwoFiveScaler.ScaleValueToIndex((double)value.Value);
            _verticalValue.Text = "x" + value.ToString(1, true, true);
        }

        /// <summary>
        /// Same rule as HandleMaxZoomX: values below 1 leave the vertical range unchanged.
        /// </summary>
        private void HandleMaxZoomY(double value)
        {
            if (value < 1)
            {
                return;
            }

            double maxScale = OneTwoFiveScaler.ScaleValueToIndex(value);
            _verticalSlider.Slider.SetRange(0, maxScale);
        }


        /// <summary>
        /// GTK delivers a double or triple click as extra ButtonPress events followed by a
        /// TwoButtonPress or ThreeButtonPress event. Skipping those last events keeps one Down per
        /// physical press. The base handler still receives every event.
        /// </summary>
        protected override bool OnButtonPressEvent(EventButton ev)
        {
            if (ev.Type == EventType.TwoButtonPress || ev.Type == EventType.ThreeButtonPress)
            {
                return base.OnButtonPressEvent(ev);
            }

            Point p = new Point((int)ev.X, (int)ev.Y);
            // Down is combined with the physical button, so the view model sees a press
            // together with which button caused it.
            _vm.MouseEvent.Execute(new MouseInput(p, MouseButtons.Down | Convert(ev), 0));

            return base.OnButtonPressEvent(ev);
        }

        /// <summary>
        /// Reports Up with its button and returns true without calling the base handler, which
        /// marks the event handled so it does not propagate further.
        /// </summary>
        protected override bool OnButtonReleaseEvent(EventButton ev)
        {
            Point p = new Point((int)ev.X, (int)ev.Y);
            _vm.MouseEvent.Execute(new MouseInput(p, MouseButtons.Up | Convert(ev), 0));
            return true;
        }

        /// <summary>
        /// Ignores allocations with the same size as last time, and any that arrive before the
        /// graph area exists. Otherwise, under _lock, it asks for a new view-model size when the
        /// view model or the graph area's cached pixbuf disagrees with the allocation. The width
        /// loses the slider, 15 and 8 pixels, and the height loses the controls and 38: width 285,
        /// slider 20, controls 50 and height 200 give 242 by 112.
        /// </summary>
        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            int width = allocation.Width;
            int height = allocation.Height;

            if (width == _width && height == _height || _graphArea == null)
            {
                return;
            }

            _height = height;
            _width = width;

            lock (_lock)
            {
                if (_vm.Size.Width != allocation.Width ||
                    _vm.Size.Height != allocation.Height ||
                    _graphArea.PixbufCache.Width != allocation.Width ||
                    _graphArea.PixbufCache.Height !=
                    allocation.Height - _verticalSlider.AllocatedWidth - 15)
                {
                    // The lambda reads the slider and control box allocations when it runs in the
                    // background, not when it is queued. Width and height are captured from this
                    // call.
                    _synchronizer.InvokeInBackground(
                        () =>
                        {
                            _vm.Size = new Size(width - _verticalSlider.AllocatedWidth - 15 - 8,
                                                height - (_controlBox.AllocatedHeight + 38));
                        }, null);
                }
            }

            // The base receives the same size that was checked above and lays out the children
            // with it.
            allocation.Width = width;
            allocation.Height = height;
            base.OnSizeAllocated(allocation);
        }

        /// <summary>
        /// Maps GDK button numbers 1, 2 and 3 to Left, Middle and Right. Any other number, such as
        /// 8, gives None, so the Down or Up flag is sent alone.
        /// </summary>
        private static MouseButtons Convert(EventButton ev)
        {
            switch (ev.Button)
            {
                case 1:
                    return MouseButtons.Left;
                case 2:
                    return MouseButtons.Middle;
                case 3:
                    return MouseButtons.Right;
                default:
                    return MouseButtons.None;
            }
        }

        /// <summary>
        /// Unhooks the panel events and the horizontal slider handlers, then disposes _cleanup to
        /// release the bindings, subscriptions and owned widgets. Base disposal runs either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AttachConverters(false);
                _horizontalSlider.Slider.ValueChanged -= UpDownSliderValueChanged;
                _horizontalSlider.Slider.ButtonReleaseEvent -= UpDownSliderOnButtonReleaseEvent;
                _collapsedSlider.Slider.ValueChanged -= UpDownSliderValueChanged;
                _collapsedSlider.Slider.ButtonReleaseEvent -= UpDownSliderOnButtonReleaseEvent;
                _cleanup.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
