/*
 * Shows either a loading spinner or a horizontally scrolling strip of buffer thumbnails for a
 * ThumbnailViewerViewModel, and sizes its parent panel to fit the strip. The constructor builds
 * the widgets, applies the CSS and then subscribes to the view model. Only after that does it call
 * Invalidate. Changes to the running state, the buffer collection, the buffer count and the
 * thumbnail size flow from the view model into the InfiniteScrollControl. The control's size and
 * scroll offset flow back as ThumbnailMatrixDimensions and XOffset. RecalculateRatio sends a
 * height ratio through RatioChangeRequest, and OnSizeAllocated repeats it until the allocated
 * height settles.
 */
using Gdk;
using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.GTK.WaveformNavigator
{
    public class ThumbnailViewerView : EventBox
    {
        private readonly CompositeDisposable _compositeDisposable = new();
        private readonly ThumbnailViewerViewModel _viewModel;
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        private Image _spinner;
        private InfiniteScrollControl<WaveformNavigatorThumbnailViewModel> _thumbnailMatrix;

        /// <summary>
        /// RecalculateRatio sets both fields. While _initialSizing is set, each size allocation
        /// compares AllocatedHeight with _initialHeight, recalculating on a mismatch and clearing
        /// the flag once they match.
        /// </summary>
        private bool _initialSizing = true;
        private int _initialHeight;

        [IoCConstructor]
        public ThumbnailViewerView(ThumbnailViewerViewModel vm)
        {
            _viewModel = vm;

            InitializeLayout();
            InitializeTheming();
            InitializeBindings();

            // Called last, so the subscriptions made in InitializeBindings already exist when the
            // view model is invalidated.
            _viewModel.Invalidate();
        }

        private void InitializeLayout()
        {
            _spinner = new Image(string.Empty)
            {
                Hexpand = true,
                Vexpand = true,
                Halign = Align.Fill,
                Valign = Align.Fill
            };

            // The spinner only gets an animation when the localizer returns a byte array for this
            // key; otherwise it stays an empty image.
            if (_localizer.GetObject("CommonTerms.Spinner") is byte[] animData)
            {
                using var stream = new MemoryStream(animData);
                var animation = new PixbufAnimation(stream);
                // The MemoryStream is disposed when this block ends, but the animation is kept by
                // the spinner and released with the other disposables.
                _compositeDisposable.Add(animation);
                _spinner.Animation = animation;
            }

            var mainGrid = new Grid();

            mainGrid.Attach(_spinner, 0, 0, 1, 1);

            var thumbnailItemSize = ThumbnailSizeToVelbebexSizeConverter.Convert(_viewModel.ThumbnailSizeName);
            _thumbnailMatrix = new InfiniteScrollControl<WaveformNavigatorThumbnailViewModel>(
                thumbnailItemSize.Width,
                thumbnailItemSize.Height)
            {
                ItemCount = _viewModel.TotalBufferNumber,
                MarginTop = 12
            };

            _thumbnailMatrix.SizeChanged += OnSizeAllocated;
            _thumbnailMatrix.HorizontalOffsetChanged += OnHorizontalOffsetChanged;

            _compositeDisposable.Add(_thumbnailMatrix);

            // The spinner and the thumbnail strip share cell (0,0) and overlap, so
            // UpdateSpinnerVisibility decides which one is seen.
            mainGrid.Attach(_thumbnailMatrix, 0, 0, 1, 1);

            Add(mainGrid);
            // ShowAll makes every child visible, so the spinner and strip visibility has to be set
            // after it, or it would be overridden.
            ShowAll();

            UpdateSpinnerVisibility(_viewModel.IsRunning);

            // Seeds the strip from a snapshot of the current buffers; later changes arrive through
            // OnThumbnailsChange.
            _thumbnailMatrix.UpdateCollection(_viewModel.Buffers.ToArray());
        }

        private void InitializeTheming()
        {
            var engine = new VariableSubstitutionEngine();
            // Defines the variable "disabled" with two mappings: "insensitive" tied to GtkVersion
            // 3.18, and "disabled" with no version.
            engine.Define("disabled", new System.Collections.Generic.List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            });

            // Inside this interpolated verbatim string, each {{{{Name}}}} is emitted as {{Name}}
            // and each {{ as {, so the provider receives double-brace placeholders.
            var styleManager = new ThemeCssProvider(
                $@"
.panel {{
  background-color: {{{{OptionPanelBackgroundColor}}}};
}}
.title_label_colour {{
  color: {{{{MainWindowForegroundColor}}}};
  font-size: {{{{$mediumFont}}}};
}}
", engine);

            _compositeDisposable.Add(styleManager);

            styleManager.ThemeWidget(this, new[] { "panel" }, false);
        }

        private void InitializeBindings()
        {
            _compositeDisposable.Add(_viewModel.AttachMethodUp(() =>
                _viewModel.IsRunning, OnRunningStatusChange));

            // This handler is attached directly rather than through a disposable, so Dispose has
            // to detach it explicitly.
            _viewModel.Buffers.CollectionChanged += OnThumbnailsChange;

            _compositeDisposable.Add(_viewModel.AttachMethodUp(() =>
                _viewModel.TotalBufferNumber, OnTotalBufferNumberChange));

            _compositeDisposable.Add(_viewModel.AttachMethodUp(() =>
                _viewModel.ThumbnailSizeName, OnThumbnailSizeNameChange));

            RecalculateRatio();
        }

        private void OnThumbnailSizeNameChange(ThumbnailSize vm)
        {
            // The handler's argument is ignored; the current size name is read from the view model
            // instead.
            var thumbnailItemSize = ThumbnailSizeToVelbebexSizeConverter.Convert(
                _viewModel.ThumbnailSizeName);

            _thumbnailMatrix.SetItemSize(thumbnailItemSize.Width, thumbnailItemSize.Height);
            RecalculateRatio();
        }

        private void OnRunningStatusChange(bool value)
        {
            UpdateSpinnerVisibility(value);

            // Nothing is scrolled while loading is still running, or before the strip has been
            // measured to be at least 1 wide.
            if (value || _viewModel.ThumbnailMatrixDimensions.Width < 1)
            {
                return;
            }

            _thumbnailMatrix.ScrollToIndex(_viewModel.SelectedBufferIndex);
            RecalculateRatio();
        }

        private void RecalculateRatio()
        {
            var thumbnailHeight = ThumbnailSizeToVelbebexSizeConverter.Convert(_viewModel.ThumbnailSizeName).Height;
            var thumbnailMatrixDimensions = _viewModel.ThumbnailMatrixDimensions;
            var totalBufferNumberAvailable = _viewModel.TotalBufferNumber;

            double requiredWidth;

            // Example: thumbnail height 60, 5 thumbnails visible and 8 buffers gives 120. Then 120
            // + 20 + 14 = 154, and an AllocatedHeight of 200 gives a ratio of 0.77.
            if (thumbnailMatrixDimensions.Width >= totalBufferNumberAvailable)
            {
                requiredWidth = thumbnailHeight;
            }
            else
            {
                requiredWidth = (thumbnailHeight * 2);
            }

            const int BUTTON_WIDTH = 20;
            const int PADDING = 14;
            const double MAX_RATIO = 10;

            var totalPanelHeight = AllocatedHeight;
            var totalThumbnailHeight = requiredWidth + BUTTON_WIDTH + PADDING;
            // This is a double division, so an AllocatedHeight of 0 gives infinity (or NaN when
            // the numerator is 0). An infinite ratio fails the MAX_RATIO check and returns, and
            // NaN also fails any comparison.
            var ratio = totalThumbnailHeight / totalPanelHeight;
            if (ratio > MAX_RATIO)
            {
                return;
            }

            // Arms the sizing loop in OnSizeAllocated, which recalculates until the allocated
            // height equals this target.
            _initialSizing = true;
            _initialHeight = (int)totalThumbnailHeight;

            _viewModel.RatioChangeRequest.Execute(ratio);
        }

        private void OnThumbnailsChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Every collection change rebuilds the whole strip, whatever the change action was,
            // and then scrolls back to the selected buffer.
            _thumbnailMatrix.UpdateCollection(_viewModel.Buffers.ToArray());
            _thumbnailMatrix.ScrollToIndex(_viewModel.SelectedBufferIndex);
        }

        private void OnSizeAllocated(int width, int height)
        {
            // Every allocation is pushed to the view model, even after initial sizing has
            // finished.
            _viewModel.ThumbnailMatrixDimensions = new Size(width, height);

            if (_initialSizing)
            {
                if (AllocatedHeight != _initialHeight)
                {
                    RecalculateRatio();
                }
                else
                {
                    _initialSizing = false;
                }
            }
        }

        private void OnHorizontalOffsetChanged(int offset)
        {
            _viewModel.XOffset = offset;
        }

        private void UpdateSpinnerVisibility(bool value)
        {
            // The spinner and the strip are never both shown by this method: one is hidden
            // whenever the other is shown.
            if (value)
            {
                _spinner.Show();
                _thumbnailMatrix.Hide();
                return;
            }

            _spinner.Hide();
            _thumbnailMatrix.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The event handlers are detached first, before _compositeDisposable disposes the
                // strip they belong to.
                _viewModel.Buffers.CollectionChanged -= OnThumbnailsChange;
                _thumbnailMatrix.SizeChanged -= OnSizeAllocated;
                _thumbnailMatrix.HorizontalOffsetChanged -= OnHorizontalOffsetChanged;
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnTotalBufferNumberChange(int value)
        {
            _thumbnailMatrix.ItemCount = value;
        }
    }
}
