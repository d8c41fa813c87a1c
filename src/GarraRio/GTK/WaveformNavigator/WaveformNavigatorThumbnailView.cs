/*
 * Renders one buffer thumbnail inside an infinite scroll list: a graph area showing the view
 * model's image, overlaid with a header of buffer number and capture time and, below it, the
 * deltas to the first and previous trigger. Init builds the nesting of event box, graph area and
 * main grid holding header and trigger grids, seeds every label from the view model, and themes
 * it; SetupBindings then ties each view model property to a handler that updates one widget or the
 * selection style. A left-button release runs the selection command, and each changed graph-area
 * size is written to vm.Size.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.WaveformNavigator;

namespace GarraRio.GTK.WaveformNavigator
{
    public class WaveformNavigatorThumbnailView : InfiniteScrollItem
    {
        private readonly WaveformNavigatorThumbnailViewModel vm;

        private Grid grdMain;
        private EventBox evtThumbnailContainer;
        private Label lblBufferNumber;
        private Label lblBufferTimestamp;
        private Label lblTriggerTimestamp;
        private Label lblTriggerPreviousTimestamp;
        private Grid grdHeader;
        private GraphArea grhThumbnail;
        /// <summary>
        /// Last size sent to the view model; both start at 0, so an initial 0 by 0 allocation is
        /// never reported.
        /// </summary>
        private int resizeWidth;
        private int resizeHeight;
        private Grid grdTriggerTimestamps;

        /// <summary>
        /// The two selection classes; ApplySelectionState removes both and then adds back exactly
        /// one.
        /// </summary>
        private static readonly string[] TemplatesClassesToRemove =
        [
            "selected",
            "normal",
        ];

        /// <summary>
        /// Stylesheet with double-brace placeholders that Theme resolves through a
        /// VariableSubstitutionEngine; mainbox styles the event box, label styles the four labels,
        /// and the selected rules also reach every descendant of the element carrying that class.
        /// </summary>
        private const string TEMP_CSS =
            "\r\n" +
            ".mainbox {\r\n" +
            "  background-color: {{ButtonNormalBackgroundColor}};\r\n" +
            "  border-color: {{ButtonNormalBorderColor}};\r\n" +
            "  border-radius: {{$normalCornerRadius}};\r\n" +
            "  border-width: 1px;\r\n" +
            "  border-style: solid;\r\n" +
            "  font-weight: bold;\r\n" +
            "  font-size: {{$mediumFont}};\r\n" +
            "  color: {{ButtonSelectedBackgroundColor}};\r\n" +
            "}\r\n" +
            "\r\n" +
            ".label\r\n" +
            "{\r\n" +
            "  background-color: {{GraphBackgroundTransparentColor}};\r\n" +
            "}\r\n" +
            "\r\n" +
            ".selected,\r\n" +
            ".selected * {\r\n" +
            "  border-color: {{ButtonSelectedBackgroundColor}};\r\n" +
            "  border-width: 2px;\r\n" +
            "  color: {{ButtonSelectedBackgroundColor}};\r\n" +
            "  font-weight: bold;\r\n" +
            "  font-size: {{$mediumFont}};\r\n" +
            "}\r\n";

        public WaveformNavigatorThumbnailView(WaveformNavigatorThumbnailViewModel vm)
        {
            this.vm = vm;

            Init();
            SetupBindings();
            vm.Invalidate();
        }

        /// <summary>
        /// Declared after the constructor but, as a field initializer, it is created before the
        /// constructor body runs, so Init can already add to it.
        /// </summary>
        private readonly CompositeDisposable disposer = new System.Reactive.Disposables.CompositeDisposable();

        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            // Only the primary button (1) selects; returning true for it stops the release from
            // propagating, while any other button is handed to the base handler because the ||
            // short-circuits only on button 1.
            if (evnt.Button == 1)
            {
                vm.SelectedCommand.Execute(null);
            }

            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        private void Init()
        {
            //WaveformNavigatorThumbnailView - Defaults
            Hexpand = true;
            Vexpand = true;
            Halign = Align.Fill;
            Valign = Align.Fill;

            //Main Grid
            grdMain = new Grid
            {
                Hexpand = true,
                Vexpand = true,
                Halign = Align.Fill,
                Valign = Align.Fill
            };

            //Event Box
            evtThumbnailContainer = new EventBox()
            {
                Hexpand = true,
                Vexpand = true,
                Halign = Align.Fill,
                Valign = Align.Fill,
                Margin = 2
            };

            disposer.Add(evtThumbnailContainer);

            //Header Section
            grdHeader = new Grid
            {
                Hexpand = true,
                Valign = Align.Start,
                ColumnHomogeneous = false
            };
            disposer.Add(grdHeader);

            grdTriggerTimestamps = new Grid()
            {
                Hexpand = true,
                Halign = Align.End,
                Valign = Align.End,
                RowHomogeneous = false,
                Vexpand = true
            };

            disposer.Add(grdTriggerTimestamps);

            //Middle Section
            grhThumbnail = new GraphArea()
            {
                Hexpand = true,
                Vexpand = true,
                Halign = Align.Fill,
                Valign = Align.Fill,
                Margin = 2
            };

            disposer.Add(grhThumbnail);
            // SizeAllocated records the graph area's size and reports it to the view model.
            grhThumbnail.SizeAllocated += GraphAreaThumb_SizeAllocated;

            //BufferNumber
            lblBufferNumber = new()
            {
                Text = vm.BufferNumber.ToString(),
                Halign = Align.Start,
                Valign = Align.Start,
                Margin = 4,
                Hexpand = false
            };

            disposer.Add(lblBufferNumber);

            //TimeStamp         
            lblBufferTimestamp = new()
            {
                Text = ConvertTimestampString(vm.Timestamp),
                Halign = Align.End,
                Valign = Align.Start,
                Margin = 4,
                Hexpand = true
            };

            disposer.Add(lblBufferTimestamp);
            grdHeader.Attach(lblBufferNumber, 0, 0, 1, 1);
            grdHeader.Attach(lblBufferTimestamp, 1, 0, 1, 1);

            //Trigger Timestamp
            lblTriggerTimestamp = new Label()
            {
                Text = ConvertTimestampString(vm.DeltaFirstTrigger),
                Halign = Align.End,
                Valign = Align.End,
                MarginRight = 4,
                MarginTop = 2,
                Hexpand = true,
                Vexpand = true
            };

            disposer.Add(lblTriggerTimestamp);

            lblTriggerPreviousTimestamp = new Label()
            {
                Text = ConvertTimestampString(vm.DeltaPreviousTrigger),
                Halign = Align.End,
                Valign = Align.End,
                MarginRight = 4,
                MarginTop = 2,
                Hexpand = true,
                Vexpand = true
            };

            disposer.Add(lblTriggerPreviousTimestamp);

            grdTriggerTimestamps.Attach(lblTriggerTimestamp, 0, 0, 1, 1);
            grdTriggerTimestamps.Attach(lblTriggerPreviousTimestamp, 0, 1, 1, 1);
            grdMain.Attach(grdHeader, 0, 0, 1, 1);
            grdMain.Attach(grdTriggerTimestamps, 0, 1, 1, 1);
            // Nesting order: the main grid is drawn inside the graph area, so the labels overlay
            // the thumbnail image, and the event box around the graph area carries the mainbox
            // border.
            grhThumbnail.Add(grdMain);
            evtThumbnailContainer.Add(grhThumbnail);
            Add(evtThumbnailContainer);
            Theme();
            // Applied here once so the initial style matches vm.Selected before any selection
            // change is bound.
            ApplySelectionState();
            ShowAll();
        }

        /// <summary>
        /// Selection is the only state redrawn here; other properties update their widgets directly
        /// in their handlers.
        /// </summary>
        private void UpdateUi()
        {
            ApplySelectionState();
        }

        private void Theme()
        {
            // A new substitution engine and provider are created per thumbnail; the provider is
            // kept in disposer so it is released with the item.
            VariableSubstitutionEngine substitutionEngine = new();
            ThemeCssProvider css = new(TEMP_CSS, substitutionEngine);
            css.ThemeWidget(evtThumbnailContainer, new[] { "mainbox" }, false);
            css.ThemeWidget(lblBufferNumber, new[] { "label" }, false);
            css.ThemeWidget(lblBufferTimestamp, new[] { "label" }, false);
            css.ThemeWidget(lblTriggerTimestamp, new[] { "label" }, false);
            css.ThemeWidget(lblTriggerPreviousTimestamp, new[] { "label" }, false);
            disposer.Add(css);
        }

        private void ApplySelectionState()
        {
            // For vm.Selected true, the widget ends with the selected class and not normal, and
            // the event box gets StateFlags.Selected; false gives normal and StateFlags.Normal.
            StyleContext.SafeRemoveClasses(TemplatesClassesToRemove);
            StyleContext.AddClasses(new[] { vm.Selected ? "selected" : "normal" });

            if (evtThumbnailContainer.StyleContext is not null)
            {
                evtThumbnailContainer.StyleContext.State = vm.Selected ? Gtk.StateFlags.Selected : Gtk.StateFlags.Normal;
            }
        }

        private void SetupBindings()
        {
            // Only the buffer number is bound as a property; every other property goes through a
            // handler method below that updates one widget or the selection style.
            disposer.Add(lblBufferNumber.AttachPropertyUp(vm, () => lblBufferNumber.Text, () => vm.BufferNumber));
            disposer.Add(vm.AttachMethodUp(() => vm.Selected, OnSelectedChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.Image, OnImageChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.Position, OnPositionChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.IsVisible, OnVisibleChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.Timestamp, OnTimestampChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.DeltaFirstTrigger, OnDeltaFirstChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.DeltaPreviousTrigger, OnDeltaPreviousChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.IsCaptureTimeVisible, OnCaptureTimeVisibleChanged));
            disposer.Add(vm.AttachMethodUp(() => vm.IsTriggerTimestampVisible, OnTriggerTimestampVisibleChanged));
        }

        private void OnSelectedChanged(bool state)
        {
            UpdateUi();
        }

        private void OnImageChanged(IImage img)
        {
            // A null image leaves the previously drawn image in place.
            if (img is null || grhThumbnail is null)
            {
                return;
            }

            grhThumbnail.UpdateImage(img);
        }

        private void OnPositionChanged(Point point)
        {
            Position = point;
        }

        private void OnVisibleChanged(bool state)
        {
            Visible = state;
        }

        private void OnTimestampChanged(DateTime value)
        {
            lblBufferTimestamp.Text = ConvertTimestampString(value);
        }

        private void OnDeltaFirstChanged(Velbebex.Common.Types.DalDefinitions.Timestamp value)
        {
            lblTriggerTimestamp.Text = ConvertTimestampString(value);
        }

        private void OnDeltaPreviousChanged(Velbebex.Common.Types.DalDefinitions.Timestamp value)
        {
            lblTriggerPreviousTimestamp.Text = ConvertTimestampString(value);
        }

        private void OnCaptureTimeVisibleChanged(bool value)
        {
            lblBufferTimestamp.Visible = value;
        }

        private void OnTriggerTimestampVisibleChanged(bool value)
        {
            // Both trigger labels share one visibility flag; the header's capture time has its
            // own.
            lblTriggerTimestamp.Visible = value;
            lblTriggerPreviousTimestamp.Visible = value;
        }

        private void GraphAreaThumb_SizeAllocated(object o, SizeAllocatedArgs args)
        {
            int width = args.Allocation.Width;
            int height = args.Allocation.Height;

            // Allocations repeat on layout passes; the size is forwarded only when it changes, so
            // 200 by 120 twice in a row sets vm.Size once.
            if ((width == resizeWidth) && (height == resizeHeight))
            {
                return;
            }

            resizeHeight = height;
            resizeWidth = width;
            // The view model receives the graph area's size, not the whole item's, since the
            // handler is attached to grhThumbnail.
            vm.Size = new Size(resizeWidth, resizeHeight);
        }

        private string ConvertTimestampString(DateTime timestamp)
        {
            // DateTime capture times use the short waveform format; trigger deltas use the other
            // overload.
            return DateTimeToWaveformTimestampStringConverter.ConvertToShortFormat(timestamp);
        }

        private string ConvertTimestampString(Velbebex.Common.Types.DalDefinitions.Timestamp timestamp)
        {
            // An invalid timestamp gives an empty label rather than formatted text.
            if (!timestamp.Valid)
            {
                return string.Empty;
            }

            return timestamp.ConvertToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before the collection disposes the graph area, so no
                // size callback reaches this view while it is being torn down.
                grhThumbnail.SizeAllocated -= GraphAreaThumb_SizeAllocated;
                disposer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
