/*
 * Backs the vehicle section of the save dialog: it wraps the draft and model in an
 * extended-properties view model, holds the channel-label collection and passes Notes straight
 * through to the files model. Notes has no field of its own, and the files model's NotesChanged
 * event raises the property change, so edits made elsewhere reach the view too. Dispose detaches
 * that handler and disposes the properties view model.
 */
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.VehicleDetails;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The save lightbox's vehicle section (extended layout): the vehicle details being saved, the
    /// channel labels and the notes.
    /// </summary>
    public class SaveVehicleDetailsViewModel : ViewModelBase
    {
        private readonly FilesModel _files;

        public SaveVehicleDetailsViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model, FilesModel files,
            ISynchronizedCollection<ChannelLabelInformationViewModel> channels = null)
        {
            // Without a files model, the shared instance is used, so Notes reads and writes the
            // same text as every other user of that instance.
            _files = files ?? FilesModel.Instance;
            ExtendedVehicleDetailsPropertiesVm = new ExtendedVehicleDetailsPropertiesViewModel(draft, model);
            // A null collection gives an empty one, so ChannelsCollection is never null.
            ChannelsCollection = channels ?? new SynchronizedCollection<ChannelLabelInformationViewModel>();
            _files.NotesChanged += OnNotesChanged;
        }

        public ExtendedVehicleDetailsPropertiesViewModel ExtendedVehicleDetailsPropertiesVm { get; }

        public ISynchronizedCollection<ChannelLabelInformationViewModel> ChannelsCollection { get; }

        public string Notes
        {
            get => _files.Notes;
            set => _files.Notes = value;
        }

        private void OnNotesChanged() => RaisePropertyChanged(nameof(Notes));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _files.NotesChanged -= OnNotesChanged;
                ExtendedVehicleDetailsPropertiesVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
