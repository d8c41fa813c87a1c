using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle make, from the makes shipped with the program; an added make is kept as a
    /// custom entry. Choosing another make clears the model.
    /// </summary>
    public class MakesAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        private readonly VehicleDetailsModel _model;

        public MakesAutoCompleteListBoxViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model)
            : base(draft, VehicleDetailsFields.Make)
        {
            _model = model ?? VehicleDetailsModel.Instance;
            Refresh(_model.Makes);
        }

        protected override void AddItem(string name)
        {
            if (!CanAddItem(name)) return;
            _model.AddCustom(name);
            base.AddItem(name);
        }
    }
}
