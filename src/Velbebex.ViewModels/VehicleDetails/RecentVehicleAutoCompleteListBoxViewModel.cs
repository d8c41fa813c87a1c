using System.Linq;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The recent vehicles (kept in the settings folder); choosing one fills the details with it.
    /// Deleting an entry is not offered: the Clear button clears the details.
    /// </summary>
    public class RecentVehicleAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly VehicleDetailsDraft _draft;
        private readonly VehicleDetailsModel _model;

        public RecentVehicleAutoCompleteListBoxViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model)
        {
            _draft = draft;
            _model = model ?? VehicleDetailsModel.Instance;
            _model.RecentVehiclesChanged += Refresh;
            Refresh();
        }

        private void Refresh()
        {
            SetItems(_model.RecentVehicles.Select(v => new AutoCompleteListBoxListItem(v.DisplayName, v)));
        }

        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (item?.Tag is VehicleDetailsData details) _draft?.Load(details);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.RecentVehiclesChanged -= Refresh;
            base.Dispose(disposing);
        }
    }
}
