/*
 * Prints pages that the view model renders, through the GTK print dialog. The constructor
 * configures a landscape print operation, fills the view model's header and footer, and gives it a
 * 1292×921 drawing area to render into. Run then waits for at least one rendered page and asks the
 * synchronizer to open the dialog on the main thread. During printing, BeginPrint sets the page
 * count and DrawPage scales each page's bitmap onto the printer context. Disposal can start either
 * when the dialog returns or from EndPrint, and the disposed flag makes sure it happens once.
 */
using Cairo;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs.Printing;
using GarraRio.GTK.DialogService;
using GarraRioViews;
using System;
using System.Reflection;
using System.Threading;

namespace GarraRio.GTK.Dialogs.Printing
{
    public class PrintCallerView : OffscreenWindowView
    {
        #region Fields

        /// <summary>
        /// The size of the logical page canvas. The view model renders each page at this size, and
        /// Print_DrawPage scales that canvas down to the printable area.
        /// </summary>
        private const int SUPER_WIDTH = 1292;
        private const int SUPER_HEIGHT = 921;

        /// <summary>
        /// Stays null when the constructor receives a view model of another type. The constructor
        /// then returns before it configures printing.
        /// </summary>
        private readonly PrintCallerViewModel vm = null;
        private bool disposed = false;
        /// <summary>
        /// The view owns this single print operation. Its handlers are attached in the constructor
        /// and detached in Dispose.
        /// </summary>
        private readonly PrintOperation gprint = new PrintOperation();

        private readonly static Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private readonly static ISynchronizer sync = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        #endregion Fields

        #region Constructors

        public PrintCallerView(ViewModelBase vm, Window parent)
        {
            this.vm = vm as PrintCallerViewModel;

            // We failed to get the view model
            if (this.vm == null) { return; }

            gprint.DefaultPageSetup = new PageSetup();
            gprint.PrintSettings = new PrintSettings();
            // Landscape suits the 1292×921 canvas, which is wider than it is tall, and it matches
            // the SetLandscape command executed below.
            gprint.DefaultPageSetup.Orientation = PageOrientation.Landscape;

            TransientFor = parent;

            InitialiseHeader();
            InitialiseFooter();
            // The handlers have to be attached before Run, because the page count and the drawing
            // are only supplied from these signals.
            AttachGtkPrintHandlers();
            this.vm.SetLandscape.Execute(null);

            // This has to run after the header and footer are set, so the view model knows the
            // canvas that its pages are laid out on.
            SetDrawableArea(SUPER_WIDTH, SUPER_HEIGHT);
        }

        #endregion Constructors

        #region Methods

        public override int Run()
        {
            // Blocks the calling thread until the view model has rendered at least one page,
            // giving up its time slice on each pass. Print_BeginPrint later takes the page count
            // from this same list.
            while (vm.PrintOut.Count < 1) { Thread.Yield(); }
            RunOnMainThread();
            // Reports Ok once the dialog has been handed to the synchronizer, without looking at
            // what the user chose in the dialog.
            return (int)ResponseType.Ok;
        }

        private void SetDrawableArea(int x, int y)
        {
            vm.DrawArea = new Velbebex.Common.Types.Drawing.Rectangle(0, 0, x, y);
        }

        private void InitialiseHeader()
        {
            var printLogo = VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Drawing.Interfaces.IImageFactory>(VelbebexIoC.DefaultInstanceName).FromResourceId("CommonTerms.Logo.Print.Image");
            if (printLogo != null)
            { PixelFormatHelpers.MixToNativeColors(printLogo); }

            var printLogoHorizontal = VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Drawing.Interfaces.IImageFactory>(VelbebexIoC.DefaultInstanceName).FromResourceId("CommonTerms.PrintLogo");
            if (printLogoHorizontal != null)
            { PixelFormatHelpers.MixToNativeColors(printLogoHorizontal); }

            vm.SetHeader.Execute(new Velbebex.Common.Types.Printing.PrintHeaderComponents(printLogoHorizontal, printLogo));
        }

        private void InitialiseFooter()
        {
            var companyName = localizer.GetObject("CommonTerms.CompanyName") as string;
            var contactInformation = localizer.GetObject("CommonTerms.ContactURL") as string;
            var currentApplicationName = localizer.GetObject("CommonTerms.ApplicationName") as string;
            var thisAssembly = Assembly.GetExecutingAssembly();
            var currentApplicationVersion = string.Format(localizer.GetString("CommonTerms.VersionN"), thisAssembly.GetName().Version);
            vm.SetFooter.Execute(new Velbebex.Common.Types.Printing.PrintFooterComponents(vm.Timestamp, companyName, contactInformation, currentApplicationName, currentApplicationVersion, vm.DeviceSerial + " " + vm.DeviceVariant));
        }

        private void AttachGtkPrintHandlers()
        {
            gprint.Preview += Print_Preview;
            gprint.BeginPrint += Print_BeginPrint;
            gprint.DrawPage += Print_DrawPage;
            gprint.EndPrint += Print_EndPrint;
        }

        private void DetachGtkPrintHandlers()
        {
            gprint.Preview -= Print_Preview;
            gprint.BeginPrint -= Print_BeginPrint;
            gprint.DrawPage -= Print_DrawPage;
            gprint.EndPrint -= Print_EndPrint;
        }

        private void Print_Preview(object sender, PreviewArgs e) { }

        private void RunOnMainThread()
        {
            sync.InvokeOnMainThread(RunOnMainThreadPrinter);
        }

        private void RunOnMainThreadPrinter()
        {
            // Opens the print dialog parented to the window set in the constructor. After it
            // returns, the view is released.
            gprint.Run(PrintOperationAction.PrintDialog, TransientFor);
            DisposeThisObject();
        }

        private void DisposeThisObject()
        {
            // Both the end of the dialog and the EndPrint signal call this. The flag makes the
            // second call do nothing.
            if (!disposed)
            {
                base.Dispose();
                disposed = true;
            }
        }

        #region Printing

        private void Print_BeginPrint(object sender, BeginPrintArgs e)
        {
            // DrawPage is then raised with PageNr from 0 to Count − 1, and each number indexes
            // PrintOut directly.
            gprint.NPages = vm.PrintOut.Count;
        }

        private void Print_DrawPage(object sender, DrawPageArgs e)
        {
            var printContext = e.Context;
            var g = printContext.CairoContext;

            var pageNumber = e.PageNr;

            // Each axis is scaled separately and kept 3% smaller than the printable area. For
            // example, a context 1292 units wide gives a horizontal scale of exactly 0.97.
            double scalex = (printContext.Width / SUPER_WIDTH) * 0.97;
            double scaley = (printContext.Height / SUPER_HEIGHT) * 0.97;
            g.Scale(scalex, scaley);

            var graph = vm.PrintOut[pageNumber].Graph;
            PixelFormatHelpers.MixFromNativeColors(graph);
            // ARGB32 uses four bytes per pixel, so the row stride is Width × 4. A 1292-pixel-wide
            // graph gives 5168 bytes per row.
            var image = new ImageSurface(graph.GetPixelData(), Cairo.Format.Argb32, graph.Width, graph.Height, graph.Width * 4);
            g.SetSourceSurface(image, 0, 0);
            g.Paint();

            image.Dispose();
            // The pixels go back to the native order after drawing, so the same page can be drawn
            // again when a preview is followed by a print. Graphs are released with the view.
            PixelFormatHelpers.MixToNativeColors(graph);

            g.Dispose();
        }

        private void Print_EndPrint(object sender, EndPrintArgs e)
        {
            // This is the second path into the single release, in case printing finishes through
            // the signal.
            DisposeThisObject();
        }

        #endregion Printing

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching first means that later print signals cannot reach a view whose page
                // graphs are being disposed.
                DetachGtkPrintHandlers();
                if (vm != null)
                {
                    // The view owns every rendered page graph and disposes all of them here, so
                    // PrintOut must not be drawn after this point.
                    for (int i = 0; i < vm.PrintOut.Count; i++) { vm.PrintOut[i].Graph.Dispose(); }
                }
            }

            base.Dispose(disposing);
        }

        #endregion Disposable

        #endregion Methods
    }
}
