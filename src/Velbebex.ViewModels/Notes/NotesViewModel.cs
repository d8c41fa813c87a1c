using System.Windows.Input;
using Velbebex.GarraRio.Model.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Notes
{
    /// <summary>
    /// The notes pane: free text kept with the capture (saved in its file and loaded back), and
    /// the pane's requests for a new height as the text grows or shrinks.
    /// </summary>
    public class NotesViewModel : ViewModelBase
    {
        private readonly FilesModel _files;
        private double _heightRatio = 1;

        public NotesViewModel(FilesModel files)
        {
            _files = files ?? FilesModel.Instance;
            _files.NotesChanged += OnNotesChanged;
            RatioChangeRequest = new RelayCommand<double>(ratio =>
            {
                if (ratio > 0) HeightRatio = ratio;
            });
        }

        public string Notes
        {
            get => _files.Notes;
            set => _files.Notes = value;
        }

        /// <summary>The view asks for its height to change by this ratio (e.g. 0.5 halves it).</summary>
        public ICommand RatioChangeRequest { get; }

        /// <summary>The last height ratio the view asked for; the pane's host follows it.</summary>
        public double HeightRatio
        {
            get => _heightRatio;
            private set => SetProperty(ref _heightRatio, value);
        }

        private void OnNotesChanged() => RaisePropertyChanged(nameof(Notes));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _files.NotesChanged -= OnNotesChanged;
            base.Dispose(disposing);
        }
    }
}
