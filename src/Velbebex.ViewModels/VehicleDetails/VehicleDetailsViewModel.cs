/*
 * Runs the vehicle details lightbox. It copies the model's current details into a new draft and
 * hands that draft to a form built without validation. On OK it writes the draft's data back as
 * the model's current details, adds them to the recent list and closes; Cancel only closes, so
 * edits held in the draft never reach the model.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details lightbox (plain layout): OK makes the edited details those of the
    /// capture and adds them to the recent vehicles; Cancel leaves them.
    /// </summary>
    public class VehicleDetailsViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly VehicleDetailsModel _model;

        public VehicleDetailsViewModel(VehicleDetailsModel model, bool channelLabelsAndNotesVisible = false)
        {
            // A null model falls back to VehicleDetailsModel.Instance before the draft is built
            // from its Current details.
            _model = model ?? VehicleDetailsModel.Instance;
            Draft = new VehicleDetailsDraft(_model.Current);
            ChannelLabelsAndNotesVisible = channelLabelsAndNotesVisible;
            // The form gets the draft and resolved model, with validation off and no channel
            // collection, so its channel list starts empty.
            VehicleDetailsPropertiesVm = new VehicleDetailsPropertiesViewModel(Draft, _model, false, channelLabelsAndNotesVisible);
            OK = new RelayCommand(Accept);
            Cancel = new RelayCommand(() => Lightboxes.Close(this));
        }

        public VehicleDetailsDraft Draft { get; }

        public string TitleResourceString => "VehicleDetails.Title";

        public bool ChannelLabelsAndNotesVisible { get; }

        public VehicleDetailsPropertiesViewModel VehicleDetailsPropertiesVm { get; }

        public ICommand OK { get; }

        public ICommand Cancel { get; }

        private void Accept()
        {
            // Data is read once, and the same object is made the model's Current and added to the
            // recent list before the lightbox is closed.
            var details = Draft.Data;
            _model.Current = details;
            _model.AddRecent(details);
            Lightboxes.Close(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the form is disposed; the draft and model are not.
            if (disposing) VehicleDetailsPropertiesVm.Dispose();
            base.Dispose(disposing);
        }
    }
}
