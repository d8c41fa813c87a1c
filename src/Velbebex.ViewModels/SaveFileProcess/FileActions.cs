using System;
using System.Diagnostics;
using System.Linq;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Tracer;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// What the file tools do: open the save lightbox, the recent files, the open dialog; open a
    /// file; copy the graph as an image or the samples as text; print.
    /// </summary>
    public static class FileActions
    {
        /// <summary>The filter of the open dialog: data and settings files.</summary>
        public static string OpenFilter =>
            string.Join("|", new[] { GarraRioFileType.Data, GarraRioFileType.Settings }
                .Select(t => $"{t.GetDescription()} (*.{t.GetExtension()})|*.{t.GetExtension()}"));

        public static void ShowSaveDialog() => Lightboxes.Open(new SaveFileProcessViewModel(FilesModel.Instance));

        public static void ShowRecentFiles()
        {
            if (FilesModel.Instance.RecentFiles.Count == 0) ShowOpenDialog();
            else Lightboxes.Open(new RecentFilesDialogViewModel(FilesModel.Instance));
        }

        public static void ShowOpenDialog() =>
            ShowModal(new SelectFileOpenDialogViewModel(path => Open(path), OpenFilter));

        /// <summary>Opens the file through the program's file loader; reports a failure.</summary>
        public static bool Open(string path)
        {
            var opened = Velbebex.GarraRio.Bootstrap.Root().Session.Files.FileLoader.Load(LoadFileSettings.CreateFromProgress(path, true), out _, false);
            if (!opened)
            {
                ReactiveTracer.WriteLine(TraceLevel.Warning, "File not opened: " + path, "Files");
                ShowModal(new ValidationConfirmationViewModel("LoadAndSave.OpenFailed", new[] { path }));
            }

            return opened;
        }

        /// <summary>Puts the samples of the buffer shown (or the latest) on the clipboard as text.</summary>
        public static bool CopyAsText()
        {
            var buffer = SelectedBuffer();
            var clipboard = Clipboard();
            if (buffer == null || clipboard == null) return false;
            clipboard.SetText(SampleExport.ToTabText(buffer));
            return true;
        }

        /// <summary>Puts the graph of the buffer shown on the clipboard as an image.</summary>
        public static bool CopyAsImage()
        {
            var session = FilesModel.Instance.Session;
            var clipboard = Clipboard();
            if (session == null || SelectedBuffer() == null || clipboard == null) return false;
            clipboard.SetImage(session.RenderSelected(1024, 768));
            return true;
        }

        /// <summary>Prints the graph through the print dialog (GTK's print operation).</summary>
        public static void Print() => ShowModal(new PrintCallerViewModel(FilesModel.Instance.Session));

        private static CaptureBuffer SelectedBuffer()
        {
            var session = FilesModel.Instance.Session;
            return session?.Buffers.Selected ?? session?.Buffers.Latest;
        }

        private static IClipboard Clipboard() =>
            VelbebexIoC.Default.IsRegistered<IClipboard>() ? VelbebexIoC.Default.Resolve<IClipboard>() : null;

        /// <summary>Shows the dialog when a dialog service is there; returns how it ended.</summary>
        public static Result ShowModal(ViewModelBase viewModel)
        {
            var ioc = VelbebexIoC.Default;
            return ioc.IsRegistered<IDialogService>() ? ioc.Resolve<IDialogService>().ShowModal(viewModel) : Result.None;
        }
    }
}
