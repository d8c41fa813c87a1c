/*
 * Builds the single printed page for the graph. The view first sets the header and footer
 * components through commands, and then sets DrawArea, which triggers Compose. Compose renders the
 * session's selected buffer to the area left after the header and footer bands. It then builds the
 * header and footer text lines, has PrintPageComposer assemble the page, and replaces the contents
 * of the page list. PrintOut is a read-only wrapper over that same list, so readers see each
 * recomposed page without needing a new reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Printing;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.Printing
{
    /// <summary>
    /// Prints the graph: the print view sets the header, the footer and the drawing area; the
    /// view model then draws one page (header, graph of the buffer shown, footer) into
    /// <see cref="PrintOut"/>, which the view hands to GTK's print operation.
    /// </summary>
    public class PrintCallerViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;
        /// <summary>
        /// The backing list for PrintOut. It is locked while it is replaced, because readers hold a
        /// live view of it.
        /// </summary>
        private readonly List<PrintPage> _pages = new List<PrintPage>();
        private PrintHeaderComponents _header;
        private PrintFooterComponents _footer;
        private Rectangle _drawArea;

        public PrintCallerViewModel(CaptureSession session)
        {
            _session = session;
            // Fixed when the view model is created, in the current culture's short date-and-time
            // form, so every recomposed page shows the same time.
            Timestamp = DateTime.Now.ToString("g", CultureInfo.CurrentCulture);
            // A null session leaves the serial and variant empty rather than failing.
            var info = session?.Devices.Info;
            DeviceSerial = info?.SerialNumber ?? string.Empty;
            DeviceVariant = info?.Variant ?? string.Empty;
            SetLandscape = new RelayCommand(() => IsLandscape = true);
            // These only store the components. They must run before DrawArea is set, because
            // Compose reads them then.
            SetHeader = new RelayCommand<PrintHeaderComponents>(h => _header = h);
            SetFooter = new RelayCommand<PrintFooterComponents>(f => _footer = f);
            PrintOut = new ReadOnlyCollection<PrintPage>(_pages);
        }

        public string Timestamp { get; }

        public string DeviceSerial { get; }

        public string DeviceVariant { get; }

        public bool IsLandscape { get; private set; }

        public ICommand SetLandscape { get; }

        public ICommand SetHeader { get; }

        public ICommand SetFooter { get; }

        /// <summary>The page size in pixels; setting it draws the pages.</summary>
        public Rectangle DrawArea
        {
            get => _drawArea;
            set
            {
                // Every set composes the page again, even when the area is unchanged.
                _drawArea = value;
                Compose();
                RaisePropertyChanged();
            }
        }

        /// <summary>The pages drawn, one per buffer printed.</summary>
        public IReadOnlyList<PrintPage> PrintOut { get; }

        private void Compose()
        {
            // A zero or negative area is raised to 1 pixel, so the renderer is never asked for an
            // empty image.
            int width = Math.Max(1, _drawArea.Width), height = Math.Max(1, _drawArea.Height);
            // The graph gets what is left after the header and footer bands, and at least 1 pixel.
            // A page shorter than those two bands together still gets a 1-pixel graph.
            int graphHeight = Math.Max(1, height - PrintPageComposer.HeaderHeight - PrintPageComposer.FooterHeight);
            // Without a session the graph is null and the page is composed without one.
            var graph = _session?.RenderSelected(width, graphHeight);
            var header = new[]
            {
                _footer?.ApplicationName ?? "GarraRio",
                Timestamp,
            };
            // string.Join turns null parts into empty strings, so missing footer details leave
            // gaps rather than failing.
            var footer = new[]
            {
                string.Join("  ", new[] { _footer?.CompanyName, _footer?.ContactInformation }),
                string.Join("  ", new[] { _footer?.ApplicationName, _footer?.ApplicationVersion, _footer?.DeviceInformation }),
            };
            // The first logo that is not null is used: Logo, then HorizontalLogo.
            var page = PrintPageComposer.Compose(width, height, graph, _header?.Logo ?? _header?.HorizontalLogo, header, footer);
            // The rendered graph is disposed once the page has been composed.
            graph?.Dispose();
            // The list is cleared before the new page is added, so it always holds exactly one
            // page after Compose.
            lock (_pages)
            {
                _pages.Clear();
                _pages.Add(new PrintPage(page));
            }
        }
    }
}
