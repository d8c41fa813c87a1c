using System.Windows.Input;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Helpers;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details lightbox (extended layout, chosen by the ExpandedVehicleDetailsEnabled
    /// feature flag): OK makes the edited details those of the capture and adds them to the recent
    /// vehicles; Cancel leaves them.
    /// </summary>
    public class ExtendedVehicleDetailsViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly VehicleDetailsModel _model;

        public ExtendedVehicleDetailsViewModel(VehicleDetailsModel model)
        {
            _model = model ?? VehicleDetailsModel.Instance;
            Draft = new VehicleDetailsDraft(_model.Current);
            ExtendedVehicleDetailsPropertiesVm = new ExtendedVehicleDetailsPropertiesViewModel(Draft, _model);
            Ok = new RelayCommand(Accept);
            Cancel = new RelayCommand(() => Lightboxes.Close(this));
        }

        public VehicleDetailsDraft Draft { get; }

        public string TitleResourceString => "VehicleDetails.Title";

        public ExtendedVehicleDetailsPropertiesViewModel ExtendedVehicleDetailsPropertiesVm { get; }

        public ICommand Ok { get; }

        public ICommand Cancel { get; }

        private void Accept()
        {
            var details = Draft.Data;
            _model.Current = details;
            _model.AddRecent(details);
            Lightboxes.Close(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ExtendedVehicleDetailsPropertiesVm.Dispose();
            base.Dispose(disposing);
        }
    }
}
