/*
 * Backs the full vehicle details form over one shared draft. Plain text fields read and write the
 * draft by field name, and choice fields read through Choice against fixed lists. The
 * auto-complete lists, year and capacity editors are child view models that this class creates and
 * disposes. Validation is switched on through the constructor, channel labels come from the caller
 * or start as an empty collection, and the notes are kept in the shared FilesModel rather than in
 * the draft.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.VehicleDetails.Properties;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details form (the plain layout): every field, its choice lists, the recent
    /// vehicles, and optionally the channel labels and notes. The required fields are listed in
    /// <see cref="RequireValidation"/> when the form checks them (for a save).
    /// </summary>
    public class VehicleDetailsPropertiesViewModel : VehicleDetailsViewModelBase
    {
        public VehicleDetailsPropertiesViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model,
            bool requireValidation = false, bool channelLabelsAndNotesVisible = false,
            ISynchronizedCollection<ChannelLabelInformationViewModel> channels = null)
            : base(draft)
        {
            // A null model falls back to the shared VehicleDetailsModel.Instance, and that
            // resolved model is what the makes, models and recent vehicle lists receive.
            model = model ?? VehicleDetailsModel.Instance;
            // The required field list is copied only when validation is requested; otherwise the
            // property stays null, which MissingRequiredFields treats as nothing required.
            RequireValidation = requireValidation ? VehicleDetailsFields.Required.ToList() : null;
            ChannelLabelsAndNotesVisible = channelLabelsAndNotesVisible;
            // Without a caller's collection a new empty one is used, so ChannelCount reads 0
            // instead of dereferencing null.
            ChannelsCollection = channels ?? new SynchronizedCollection<ChannelLabelInformationViewModel>();
            MakesListVm = new MakesAutoCompleteListBoxViewModel(Draft, model);
            ModelsListVm = new ModelsAutoCompleteListBoxViewModel(Draft, model);
            TestConditionVm = new TestConditionsAutoCompleteListBoxViewModel(Draft);
            ConfigurationVm = new ConfigurationAutoCompleteListBoxViewModel(Draft);
            CylindersVm = new CylindersAutoCompleteListBoxViewModel(Draft);
            EcuMakeVm = new EcuMakeAutoCompleteListBoxViewModel(Draft);
            YearViewModel = new VehicleDetailsYearViewModel(Draft);
            LitresViewModel = new VehicleDetailsCapacityLitresViewModel(Draft);
            CubicInchesViewModel = new VehicleDetailsCapacityCubicInchesViewModel(Draft);
            // All children share this form's draft, so a recent vehicle picked in its list fills
            // the same fields the other editors show.
            RecentVehicleListBoxVm = new RecentVehicleAutoCompleteListBoxViewModel(Draft, model);
            ClearSelection = new RelayCommand(() => Draft.Load(null));
        }

        /// <summary>The required fields the form marks and checks, or null when it checks none.</summary>
        public IList<string> RequireValidation { get; }

        /// <summary>The required fields left empty; empty when none are required.</summary>
        public IReadOnlyList<string> MissingRequiredFields =>
            RequireValidation == null ? new List<string>() : VehicleDetailsModel.MissingRequiredFields(Draft.Data);

        public bool ChannelLabelsAndNotesVisible { get; }

        public ISynchronizedCollection<ChannelLabelInformationViewModel> ChannelsCollection { get; }

        public int ChannelCount => ChannelsCollection.Count;

        /// <summary>The capture's notes (kept by <see cref="FilesModel"/>), shown with the channel labels.</summary>
        public string Notes
        {
            // Read from FilesModel.Instance on every access, so every form shows the same notes
            // text.
            get => FilesModel.Instance.Notes;
            set
            {
                // Null is compared as an empty string, so setting null while the notes are already
                // empty returns early with no notification. Otherwise the value is stored as given
                // and a change is raised for Notes.
                if (FilesModel.Instance.Notes == (value ?? string.Empty)) return;
                FilesModel.Instance.Notes = value;
                RaisePropertyChanged();
            }
        }

        public string VehicleId
        {
            get => Draft[VehicleDetailsFields.VehicleId];
            set => Draft[VehicleDetailsFields.VehicleId] = value;
        }

        public string EngineCode
        {
            get => Draft[VehicleDetailsFields.EngineCode];
            set => Draft[VehicleDetailsFields.EngineCode] = value;
        }

        public string Generation
        {
            get => Draft[VehicleDetailsFields.Generation];
            set => Draft[VehicleDetailsFields.Generation] = value;
        }

        public string EcuModel
        {
            get => Draft[VehicleDetailsFields.EcuModel];
            set => Draft[VehicleDetailsFields.EcuModel] = value;
        }

        /// <summary>
        /// Here the list itself is named Transmission, and the stored value is
        /// SelectedTransmission.
        /// </summary>
        public ObservableCollection<string> Transmission { get; } = Choices(VehicleDetailsFields.Transmissions);

        public string SelectedTransmission
        {
            get => Choice(VehicleDetailsFields.Transmission, Transmission);
            set => Draft[VehicleDetailsFields.Transmission] = value;
        }

        public ObservableCollection<string> FuelTypes { get; } = Choices(VehicleDetailsFields.FuelTypes);

        /// <summary>
        /// Unlike SecondaryFuelType, the primary fuel is read straight from the draft without going
        /// through Choice.
        /// </summary>
        public string PrimaryFuelType
        {
            get => Draft[VehicleDetailsFields.PrimaryFuelType];
            set => Draft[VehicleDetailsFields.PrimaryFuelType] = value;
        }

        public string SecondaryFuelType
        {
            get => Choice(VehicleDetailsFields.SecondaryFuelType, FuelTypes);
            set => Draft[VehicleDetailsFields.SecondaryFuelType] = value;
        }

        /// <summary>
        /// Enables the models list once a make has been entered: any non-empty Make string gives
        /// true, and an empty one gives false.
        /// </summary>
        public bool ModelsAutoCompleteEnabled => Draft[VehicleDetailsFields.Make].Length > 0;

        public MakesAutoCompleteListBoxViewModel MakesListVm { get; }

        public ModelsAutoCompleteListBoxViewModel ModelsListVm { get; }

        public TestConditionsAutoCompleteListBoxViewModel TestConditionVm { get; }

        public ConfigurationAutoCompleteListBoxViewModel ConfigurationVm { get; }

        public CylindersAutoCompleteListBoxViewModel CylindersVm { get; }

        public EcuMakeAutoCompleteListBoxViewModel EcuMakeVm { get; }

        public VehicleDetailsYearViewModel YearViewModel { get; }

        public VehicleDetailsCapacityLitresViewModel LitresViewModel { get; }

        public VehicleDetailsCapacityCubicInchesViewModel CubicInchesViewModel { get; }

        public RecentVehicleAutoCompleteListBoxViewModel RecentVehicleListBoxVm { get; }

        /// <summary>Empties every field.</summary>
        public ICommand ClearSelection { get; }

        /// <summary>
        /// Disposes each child created in the constructor; ChannelsCollection is left alone, since
        /// it may come from the caller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MakesListVm.Dispose();
                ModelsListVm.Dispose();
                TestConditionVm.Dispose();
                ConfigurationVm.Dispose();
                CylindersVm.Dispose();
                EcuMakeVm.Dispose();
                YearViewModel.Dispose();
                LitresViewModel.Dispose();
                CubicInchesViewModel.Dispose();
                RecentVehicleListBoxVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
