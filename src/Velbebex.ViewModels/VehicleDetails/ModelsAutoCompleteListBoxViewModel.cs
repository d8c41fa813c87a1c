using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle model, from the models of the chosen make (the list is enabled once a make is
    /// chosen); an added model is kept as a custom entry of the make.
    /// </summary>
    public class ModelsAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        private readonly VehicleDetailsModel _model;
        private string _make;

        public ModelsAutoCompleteListBoxViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model)
            : base(draft, VehicleDetailsFields.Model)
        {
            _model = model ?? VehicleDetailsModel.Instance;
            _make = Draft[VehicleDetailsFields.Make];
            Refresh(_model.ModelsOf(_make));
        }

        protected override bool CanAddItem(string name) =>
            Draft[VehicleDetailsFields.Make].Length > 0 && base.CanAddItem(name);

        protected override void AddItem(string name)
        {
            if (!CanAddItem(name)) return;
            _model.AddCustom(Draft[VehicleDetailsFields.Make], name);
            base.AddItem(name);
        }

        protected override void OnDraftChanged(string field)
        {
            if ((field == null || field == VehicleDetailsFields.Make) && _make != Draft[VehicleDetailsFields.Make])
            {
                var previousMake = _make;
                _make = Draft[VehicleDetailsFields.Make];
                if (field != null && previousMake.Length > 0) Draft[VehicleDetailsFields.Model] = string.Empty;
                Refresh(_model.ModelsOf(_make));
                return;
            }

            base.OnDraftChanged(field);
        }
    }
}
