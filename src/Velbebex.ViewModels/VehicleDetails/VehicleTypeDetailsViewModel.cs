/*
 * Binds the vehicle type, make, model, generation and year inputs to one shared draft. Simple
 * fields read and write the draft by key, while make, model and year get child view models built
 * on that same draft, so edits from any of them end up in one place. The child view models are
 * created here and disposed with this one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Automotive.VehicleDetails.Models;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle type, make, model (enabled once a make is chosen), generation and year.
    /// </summary>
    public class VehicleTypeDetailsViewModel : VehicleDetailsViewModelBase
    {
        /// <summary>
        /// The make and model boxes both take the model as well as the draft; the year box needs
        /// only the draft.
        /// </summary>
        public VehicleTypeDetailsViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model) : base(draft)
        {
            VehicleMakesVm = new MakesAutoCompleteListBoxViewModel(Draft, model);
            VehicleModelsVm = new ModelsAutoCompleteListBoxViewModel(Draft, model);
            YearVm = new VehicleDetailsYearViewModel(Draft);
        }

        /// <summary>
        /// The choices are the names of the VehicleType enum members, read once per instance, so
        /// adding an enum member adds a choice.
        /// </summary>
        public ObservableCollection<string> VehicleTypeChoices { get; } =
            new ObservableCollection<string>(Enum.GetNames(typeof(VehicleType)));

        public string VehicleType
        {
            // Reading goes through the base Choice helper with the enum names as the allowed set;
            // writing stores the given text as is.
            get => Choice(VehicleDetailsFields.VehicleType, VehicleTypeChoices);
            set => Draft[VehicleDetailsFields.VehicleType] = value;
        }

        public MakesAutoCompleteListBoxViewModel VehicleMakesVm { get; }

        public ModelsAutoCompleteListBoxViewModel VehicleModelsVm { get; }

        public VehicleDetailsYearViewModel YearVm { get; }

        /// <summary>
        /// Reads the make field on every call, so any non-empty text, even a single space, enables
        /// the model box.
        /// </summary>
        public bool ModelsAutoCompleteEnabled => Draft[VehicleDetailsFields.Make].Length > 0;

        public string Generation
        {
            get => Draft[VehicleDetailsFields.Generation];
            set => Draft[VehicleDetailsFields.Generation] = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child was created in the constructor, so this instance releases all three
                // before the base is disposed.
                VehicleMakesVm.Dispose();
                VehicleModelsVm.Dispose();
                YearVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
