/*
 * Builds the save dialog's side section: a 320 by 200 image of the graph and a Notes property that
 * reads and writes the files model's notes. The image is rendered once, at construction. It comes
 * from the session's selected buffer. When there is no session, or it yields no image, a fresh
 * renderer draws a scope graph with no data and a default zoom instead. Note changes made in the
 * model are passed on as property changes until Dispose unhooks them.
 */
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>The save lightbox's side section: a picture of the graph and the capture's notes.</summary>
    public class TestAndMeasurementDialogComponentViewModel : ViewModelBase
    {
        public const int ImageWidth = 320;
        public const int ImageHeight = 200;

        private readonly FilesModel _files;

        public TestAndMeasurementDialogComponentViewModel(FilesModel files)
        {
            // With no files model given, the shared instance is used.
            _files = files ?? FilesModel.Instance;
            Image = _files.Session?.RenderSelected(ImageWidth, ImageHeight)
                ?? new GraphRenderer().Render(null, ImageWidth, ImageHeight, new ZoomState(), InstrumentKind.Scope, 1e-3);
            // The model now holds a reference to this view model until Dispose removes the
            // handler.
            _files.NotesChanged += OnNotesChanged;
        }

        /// <summary>The graph of the buffer shown.</summary>
        public IImage Image { get; }

        /// <summary>The notes saved with the capture.</summary>
        public string Notes
        {
            get => _files.Notes;
            set => _files.Notes = value;
        }

        private void OnNotesChanged() => RaisePropertyChanged(nameof(Notes));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _files.NotesChanged -= OnNotesChanged;
            base.Dispose(disposing);
        }
    }
}
