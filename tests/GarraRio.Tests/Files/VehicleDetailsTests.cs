/*
 * Checks the vehicle-details and save-file view models. Settings point to a new temp folder for
 * each test, which is removed afterwards. The tests check that the litres and cubic-inches view
 * models share a draft, so setting one converts the other. They also check that a bad file name is
 * reported and blocks the save until corrected, and that an automotive save with a required field
 * missing fails and writes no file.
 */
using System;
using System.IO;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;
using Xunit;

namespace GarraRio.Tests.Files
{
    public class VehicleDetailsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "GarraRioVehicleTests_" + Guid.NewGuid().ToString("N"));

        public VehicleDetailsTests()
        {
            Directory.CreateDirectory(_folder);
            // SettingsFolder.Path is shared static state, so each test points it at its own folder
            // and Dispose sets it back to null.
            SettingsFolder.Path = _folder;
        }

        public void Dispose()
        {
            SettingsFolder.Path = null;
            // Errors while deleting are ignored, so a file still held open does not fail the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        [Fact]
        public void TwoLitresShowAbout122CubicInches()
        {
            var draft = new VehicleDetailsDraft();
            var litres = new VehicleDetailsCapacityLitresViewModel(draft);
            var cubicInches = new VehicleDetailsCapacityCubicInchesViewModel(draft);

            litres.Litres = new Velbebex.Common.Types.Engineering.EngineeringNumber(2.0, "L");

            // 2 L is 2000 cm³; at about 16.387 cm³ per cubic inch that is about 122.05, inside the
            // 121.9–122.1 window.
            Assert.InRange(cubicInches.CubicInches.Value, 121.9, 122.1);
        }

        [Fact]
        public void ABadFileNameIsListedAsItIsTypedAndCannotBeSaved()
        {
            var save = new SaveFileProcessViewModel(FilesModel.Instance, new VehicleDetailsModel(), isAutomotive: false, extendedVehicleDetails: false)
            {
                FolderName = _folder,
            };

            // The slash makes the name invalid as a file name.
            save.FileName = "bad/name";

            Assert.Equal(new[] { "The file name is not valid" }, save.ValidationErrorList);
            Assert.False(save.Save.CanExecute(null));
            // A valid name clears the error list again.
            save.FileName = "good";
            Assert.Empty(save.ValidationErrorList);
        }

        [Fact]
        public void AMissingRequiredVehicleFieldBlocksTheSave()
        {
            var vehicles = new VehicleDetailsModel();
            var save = new SaveFileProcessViewModel(FilesModel.Instance, vehicles, isAutomotive: true, extendedVehicleDetails: false)
            {
                FolderName = _folder,
                FileName = "blocked",
            };
            save.Draft[VehicleDetailsFields.Make] = "Ford";
            save.Draft[VehicleDetailsFields.Model] = "Focus";
            save.Draft[VehicleDetailsFields.Year] = "2012";
            save.Draft[VehicleDetailsFields.PrimaryFuelType] = "Petrol";

            // Make, model, year and fuel are filled in but engine capacity is not, so TrySave
            // returns false.
            Assert.False(save.TrySave(false));
            Assert.Contains("Engine capacity is required", save.ValidationErrorList);
            // No .grdata file is written when validation fails.
            Assert.False(File.Exists(Path.Combine(_folder, "blocked.grdata")));
        }
    }
}
