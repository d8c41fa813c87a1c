/*
 * Checks that the save action's location picker uses the native save dialog, while the decoder
 * export uses the generic dialog service. Two stubs are registered in the IoC container. One
 * records the file types it was offered and answers with a name that has no extension. The other
 * records the view model it was shown and fills in a path before running it. The assertions check
 * that the extension is added and that each callback's Location takes the chosen path.
 */
using System;
using System.IO;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Dialogs.File;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class FileDialogsTests
    {
        /// <summary>The toolkit part of the native save dialog, answering with a name typed without extension.</summary>
        private sealed class TypedName : NativeFileDialogServiceBase
        {
            /// <summary>
            /// The file types the caller offered, kept so the test can check them.
            /// </summary>
            public GarraRioFileType[] Offered;

            protected override Result PlatformSpecificShowNativeSaveDialog(string filename, string initialDirectory,
                GarraRioFileType[] fileTypes, GarraRioFileType fileType)
            {
                Offered = fileTypes;
                // The answer is "act" with no extension, so the caller must add the chosen type's
                // extension to get act.csv.
                Filename = Path.Combine(initialDirectory, "act");
                return Result.Ok;
            }
        }

        /// <summary>A dialog service whose user picks "decoded.csv" in whatever file dialog is shown.</summary>
        private sealed class PickingDialogs : IDialogService
        {
            public ViewModelBase Shown;

            public Result ShowModal(ViewModelBase viewModel)
            {
                Shown = viewModel;
                // Every view model passed here is cast to a file dialog; any other type would
                // throw.
                var dialog = (FileDialogViewModelBase)viewModel;
                dialog.FilePath = "/tmp/decoded.csv";
                // Running the dialog's Execute command accepts the path just set, so it flows back
                // to the callback.
                dialog.Execute.Execute(null);
                return Result.Ok;
            }

            public void Show(ViewModelBase viewModel) => ShowModal(viewModel);
        }

        [Fact]
        public void TheSaveActionAsksTheNativeSaveDialogAndTheDecoderExportTheGenericOne()
        {
            var native = new TypedName();
            var dialogs = new PickingDialogs();
            // The factories return the existing stub instances, so the test can look at what the
            // code under test did with them.
            VelbebexIoC.Default.Register<INativeFileDialogService, TypedName>().Factory(_ => native);
            VelbebexIoC.Default.Register<IDialogService, PickingDialogs>().Factory(_ => dialogs);
            // The dialog answer must come back under "/tmp" (the expected act.csv path), which is
            // the folder of this starting location.
            var save = new SaveBufferCallback { Location = "/tmp/old.csv" };
            var export = new ExportDecoderCallback();

            new SaveCallbackLocationViewModel(save).SelectFile.Execute(null);
            new ExportDecoderCallbackLocationViewModel(export).SelectFile.Execute(null);

            // Only CSV is offered for a buffer save.
            Assert.Equal(new[] { GarraRioFileType.Csv }, native.Offered);
            Assert.Equal(Path.Combine("/tmp", "act.csv"), save.Location);
            Assert.IsType<ExportDecoderActionDialogViewModel>(dialogs.Shown);
            Assert.Equal("/tmp/decoded.csv", export.Location);
        }
    }
}
