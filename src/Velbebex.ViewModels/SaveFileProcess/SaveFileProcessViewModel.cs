/*
 * Runs the save lightbox. When the folder, file name, file type or range fields change, each calls
 * Revalidate. Revalidate re-raises every derived property, refreshes the two save commands and
 * rebuilds the error list, so borders, estimates and the Save button follow each edit. TrySave
 * checks the fields; in automotive mode it also lists missing vehicle details and asks whether to
 * continue. It then writes the chosen buffers on a background task. OnWritten runs back on the
 * main thread, reports a failure or remembers the files, and closes the lightbox. IsSaving
 * disables both commands while the write runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.Helpers.Files;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.Common.Types.Oem;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.WebServices;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.VehicleDetails;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// The save lightbox: folder, file name, file type and waveform range (all, the current
    /// buffer, or custom ranges typed as "1-3, 5"), with the estimated size and file count.
    /// Fields that fail their check are flagged (and block Save); in automotive mode the vehicle
    /// details are saved too, and missing required ones are listed with a "continue anyway?"
    /// prompt. "Save and upload" is a stand-in: the upload is unavailable.
    /// </summary>
    public class SaveFileProcessViewModel : ViewModelBase, ILightboxViewModel
    {
        public const string RangeAll = "All";
        public const string RangeCurrent = "Current";
        public const string RangeCustom = "Custom";

        /// <summary>
        /// Labels for the "is required" messages; a field key missing here is shown as it is.
        /// </summary>
        private static readonly Dictionary<string, string> FieldLabels = new Dictionary<string, string>
        {
            { VehicleDetailsFields.Make, "Make" },
            { VehicleDetailsFields.Model, "Model" },
            { VehicleDetailsFields.Year, "Year" },
            { VehicleDetailsFields.PrimaryFuelType, "Primary fuel" },
            { VehicleDetailsFields.EngineCapacity, "Engine capacity" },
        };

        private readonly FilesModel _files;
        private readonly VehicleDetailsModel _vehicles;
        private string _folderName;
        private string _fileName;
        private string _range = string.Empty;
        private string _selectedRange = RangeAll;
        /// <summary>
        /// Empty rather than null, so LastSavedFiles is an empty list before the first save.
        /// </summary>
        private IReadOnlyList<string> _lastSavedFiles = new string[0];
        private bool _isSaving;

        public SaveFileProcessViewModel(FilesModel files, VehicleDetailsModel vehicles = null, bool? isAutomotive = null,
            bool? extendedVehicleDetails = null)
        {
            // A null argument falls back to the shared model instances.
            _files = files ?? FilesModel.Instance;
            _vehicles = vehicles ?? VehicleDetailsModel.Instance;
            IsAutomotive = isAutomotive ?? FeatureFlag.IsEnabled("Automotive", false);
            // An explicit argument wins. Otherwise a feature flag that returns a non-empty value
            // decides, and only without one does the app feature setting.
            var extended = extendedVehicleDetails ?? (FeatureFlag.GetValue("ExpandedVehicleDetailsEnabled") != string.Empty
                ? FeatureFlag.IsEnabled("ExpandedVehicleDetailsEnabled", false)
                : AppFeatures.FeatureSupported("ExpandedVehicleDetailsEnabled", false));

            var last = PreferencesModel.Instance.LastFile;
            var lastFolder = string.IsNullOrEmpty(last) ? null : Path.GetDirectoryName(last);
            // The folder of the last saved file is reused only if it still exists; otherwise the
            // user's Personal folder is used.
            _folderName = !string.IsNullOrEmpty(lastFolder) && Directory.Exists(lastFolder)
                ? lastFolder
                : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Invariant culture keeps the time stamp on the Gregorian calendar whatever the UI
            // culture.
            _fileName = "Capture_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);

            FileTypes = FilesModel.SaveTypes;
            FileTypeVm = new FileTypeAutoCompleteListBoxViewModel(FileTypes.Select(FileTypeName));
            // Changing the type must revalidate, because range visibility, range validity, file
            // count and size all depend on it.
            FileTypeVm.PropertyChanged += OnFileTypeChanged;

            // Vehicle edits go into this draft, and they reach the model only in TrySave, after
            // the field checks pass.
            Draft = new VehicleDetailsDraft(_vehicles.Current);
            if (IsAutomotive)
            {
                // Only one vehicle editor is created, picked by the extended flag, and the other
                // property stays null. Outside automotive mode, both stay null.
                if (extended) SaveVehicleDetailsVm = new SaveVehicleDetailsViewModel(Draft, _vehicles, _files);
                else VehicleDetailsPropertiesViewModelVm = new VehicleDetailsPropertiesViewModel(Draft, _vehicles, true, true);
            }

            TestAndMeasurementDialogComponentViewModel = new TestAndMeasurementDialogComponentViewModel(_files);
            FolderFinder = new RelayCommand(() =>
                FileActions.ShowModal(new FolderBrowserDialogViewModel(folder => FolderName = folder, FolderName)));
            // Both commands run TrySave and are enabled by IsSaveEnabled, which is false while a
            // save is running.
            Save = new RelayCommand(() => TrySave(false), () => IsSaveEnabled);
            SaveAndUpload = new RelayCommand(() => TrySave(true), () => IsSaveEnabled);
            Cancel = new RelayCommand(() => Lightboxes.Close(this));
            // Keeps the error panel's visibility in step with every addition to, and clearing of,
            // the list.
            ValidationErrorList.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(ValidationMessageVisible));
        }

        public string TitleResourceString => "LoadAndSave.SaveTitle";

        /// <summary>Whether the vehicle details are saved (and checked) with the capture.</summary>
        public bool IsAutomotive { get; }

        public VehicleDetailsDraft Draft { get; }

        public SaveVehicleDetailsViewModel SaveVehicleDetailsVm { get; }

        public VehicleDetailsPropertiesViewModel VehicleDetailsPropertiesViewModelVm { get; }

        public TestAndMeasurementDialogComponentViewModel TestAndMeasurementDialogComponentViewModel { get; }

        public IReadOnlyList<GarraRioFileType> FileTypes { get; }

        public FileTypeAutoCompleteListBoxViewModel FileTypeVm { get; }

        /// <summary>The chosen file type (the program's data file by default).</summary>
        public GarraRioFileType SelectedFileType
        {
            get
            {
                var name = FileTypeVm.SelectedFileType;
                var match = FileTypes.FirstOrDefault(t => FileTypeName(t) == name);
                // With no selection the type is Data; otherwise it is the first type whose display
                // name equals the selected name.
                return name == null ? GarraRioFileType.Data : match;
            }
            // Finds the list item by display name. If no item matches, the selection is cleared
            // and the getter then returns Data.
            set => FileTypeVm.SelectedItem = FileTypeVm.ItemSource.FirstOrDefault(i => i.Name == FileTypeName(value));
        }

        public string FolderName
        {
            get => _folderName;
            set
            {
                // Null becomes empty, and only a real change, as SetProperty reports it,
                // revalidates.
                if (SetProperty(ref _folderName, value ?? string.Empty)) Revalidate();
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                if (SetProperty(ref _fileName, value ?? string.Empty)) Revalidate();
            }
        }

        public ObservableCollection<string> RangeChoices { get; } = new ObservableCollection<string> { RangeAll, RangeCurrent, RangeCustom };

        public string SelectedRange
        {
            get => _selectedRange;
            set
            {
                // Any value not among the three choices, null included, is stored as All.
                if (SetProperty(ref _selectedRange, RangeChoices.Contains(value) ? value : RangeAll)) Revalidate();
            }
        }

        /// <summary>The custom ranges, e.g. "1-3, 5".</summary>
        public string Range
        {
            get => _range;
            set
            {
                if (SetProperty(ref _range, value ?? string.Empty)) Revalidate();
            }
        }

        /// <summary>
        /// The range choice matters only with more than one buffer, and Settings files carry no
        /// buffers.
        /// </summary>
        public bool IsBufferRangeSelectorVisible => _files.Buffers.Count > 1 && SelectedFileType != GarraRioFileType.Settings;

        public bool IsBufferRangeInputEnabled => SelectedRange == RangeCustom;

        public bool IsFileInputEnabled => true;

        /// <summary>The buffers the save writes, or null when the custom ranges are not valid.</summary>
        public IReadOnlyList<CaptureBuffer> SelectedBuffers
        {
            get
            {
                var buffers = _files.Buffers;
                // Settings files write no buffers, so an empty list is returned whatever the range
                // choice.
                if (SelectedFileType == GarraRioFileType.Settings) return new CaptureBuffer[0];
                switch (SelectedRange)
                {
                    case RangeCurrent:
                        var index = _files.CurrentBufferIndex;
                        // An out-of-range current index falls back to the first buffer, or to an
                        // empty list when there are no buffers.
                        return index >= 0 && index < buffers.Count ? new[] { buffers[index] } : buffers.Take(1).ToList();
                    // With one buffer or none, Custom falls through to the default and returns all
                    // buffers, so the typed ranges are ignored.
                    case RangeCustom when buffers.Count > 1:
                        // Parse gives buffer indices, or null for text it does not accept; the
                        // null passes through and makes IsRangeValid false.
                        return BufferRanges.Parse(Range, buffers.Count)?.Select(i => buffers[i]).ToList();
                    default:
                        return buffers;
                }
            }
        }

        public bool IsRangeValid
        {
            get
            {
                var selected = SelectedBuffers;
                var needsBuffers = SelectedFileType == GarraRioFileType.Csv || SelectedFileType == GarraRioFileType.Text;
                // A null selection is invalid for every type. CSV and text also need at least one
                // buffer, so an empty list is accepted for Settings but not for them.
                return selected != null && (!needsBuffers || selected.Count > 0);
            }
        }

        public bool IsFileValid =>
            !string.IsNullOrWhiteSpace(FileName) && FileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        /// <summary>
        /// Directory.Exists is checked on every read, so a folder removed after it was chosen turns
        /// invalid at the next revalidation.
        /// </summary>
        public bool IsFolderValid =>
            !string.IsNullOrWhiteSpace(FolderName) && FolderName.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Directory.Exists(FolderName);

        public bool IsSaveEnabled => IsRangeValid && IsFileValid && IsFolderValid && !IsSaving;

        /// <summary>Whether the files are being written (in the background; Save is off meanwhile).</summary>
        public bool IsSaving
        {
            get => _isSaving;
            private set
            {
                // Revalidate here turns the save commands off when writing starts and back on when
                // it ends, and rebuilds the error list from the field checks.
                if (SetProperty(ref _isSaving, value)) Revalidate();
            }
        }

        /// <summary>
        /// An invalid file name shows one file, and a null buffer selection counts as zero buffers.
        /// </summary>
        public int FileCount => IsFileValid
            ? FilesModel.OutputPaths(FileName, SelectedFileType, SelectedBuffers?.Count ?? 0).Count
            : 1;

        public bool IsManyFiles => FileCount > 1;

        /// <summary>The estimated size of what the save writes, in bytes.</summary>
        public EngineeringNumber FileSize =>
            new EngineeringNumber((double)FilesModel.EstimateSize(SelectedFileType, SelectedBuffers ?? new CaptureBuffer[0]), "B");

        /// <summary>The problems found at the last save, shown in the error list.</summary>
        public ObservableCollection<string> ValidationErrorList { get; } = new ObservableCollection<string>();

        public bool ValidationMessageVisible => ValidationErrorList.Count > 0;

        /// <summary>The files written by the last save.</summary>
        public IReadOnlyList<string> LastSavedFiles => _lastSavedFiles;

        public ICommand FolderFinder { get; }

        public ICommand Save { get; }

        public ICommand SaveAndUpload { get; }

        public ICommand Cancel { get; }

        /// <summary>
        /// Saves when every field passes its check; missing required vehicle details are listed
        /// and need a "continue anyway" Yes. Returns whether the save started: the files are
        /// written off the main thread (a large capture takes seconds), then the lightbox closes.
        /// </summary>
        public bool TrySave(bool upload)
        {
            // Rebuilds the list from the field checks first, so a refused save shows why.
            ShowFieldErrors();
            if (!IsSaveEnabled)
            {
                return false;
            }

            if (IsAutomotive)
            {
                var missing = VehicleDetailsModel.MissingRequiredFields(Draft.Data);
                foreach (var field in missing)
                {
                    // Each missing field is added after the field errors, under its label.
                    ValidationErrorList.Add((FieldLabels.TryGetValue(field, out var label) ? label : field) + " is required");
                }

                if (missing.Count > 0)
                {
                    var confirmation = new ValidationConfirmationViewModel("LoadAndSave.ContinueAnyway", ValidationErrorList.ToList());
                    FileActions.ShowModal(confirmation);
                    // Confirmed is read right after ShowModal returns; anything but a Yes stops
                    // the save and leaves the list shown.
                    if (!confirmation.Confirmed) return false;
                }

                // The draft becomes the current vehicle and a recent entry before the write, so it
                // stays even if the write fails.
                _vehicles.Current = Draft.Data;
                _vehicles.AddRecent(Draft.Data);
            }

            // Path, type, buffers and content are read once here on the main thread, so the
            // background write is unaffected by later edits to the fields.
            var path = Path.Combine(FolderName, FileName);
            var type = SelectedFileType;
            var buffers = SelectedBuffers;
            // Content gets the buffers only for the Data type; other types pass null.
            var content = _files.CreateFile(type == GarraRioFileType.Data ? buffers : null);
            // Captured on the calling thread so the continuation can return to it.
            var synchronizer = Synchronizer.Current;
            IsSaving = true;
            // ContinueWith runs whether the write succeeded or threw, which leaves OnWritten to
            // inspect the outcome.
            Task.Run(() => FilesModel.Write(path, type, buffers, content))
                .ContinueWith(write => synchronizer.InvokeOnMainThread(() => OnWritten(write, type, upload)));
            return true;
        }

        private void OnWritten(Task<IReadOnlyList<string>> write, GarraRioFileType type, bool upload)
        {
            // Clearing IsSaving first matters: it revalidates, which clears the error list, so a
            // message added after this survives.
            IsSaving = false;
            // GetBaseException unwraps the task's AggregateException, so the message shown is the
            // underlying one.
            var e = write.Exception?.GetBaseException();
            if (e != null)
            {
                ValidationErrorList.Add("The file could not be saved: " + e.Message);
                return;
            }

            _lastSavedFiles = write.Result;
            // The files are remembered before any upload, so a failed upload still leaves them
            // recorded.
            _files.Remember(_lastSavedFiles, type);
            // When Upload returns false, the lightbox stays open with a message, and the files are
            // already written.
            if (upload && !UploadService.Upload(_lastSavedFiles))
            {
                ValidationErrorList.Add("Saved. Upload is not available.");
                return;
            }

            Lightboxes.Close(this);
        }

        /// <summary>
        /// Display name used both for the list items and to map a selection back to its type;
        /// description D and extension x give "D (*.x)".
        /// </summary>
        private static string FileTypeName(GarraRioFileType type) => $"{type.GetDescription()} (*.{type.GetExtension()})";

        private void OnFileTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FileTypeVm.SelectedItem)) Revalidate();
        }

        /// <summary>
        /// Raises every derived property, refreshes both commands and rebuilds the field errors. It
        /// is called by every field setter, by a file-type change and by IsSaving.
        /// </summary>
        private void Revalidate()
        {
            foreach (var name in new[]
            {
                nameof(SelectedFileType), nameof(IsBufferRangeSelectorVisible), nameof(IsBufferRangeInputEnabled),
                nameof(IsRangeValid), nameof(IsFileValid), nameof(IsFolderValid), nameof(IsSaveEnabled),
                nameof(FileCount), nameof(IsManyFiles), nameof(FileSize),
            })
            {
                RaisePropertyChanged(name);
            }

            ((RelayCommand)Save).RaiseCanExecuteChanged();
            ((RelayCommand)SaveAndUpload).RaiseCanExecuteChanged();
            // This also clears any vehicle-detail or write messages left from the last save
            // attempt.
            ShowFieldErrors();
        }

        /// <summary>Lists the fields that fail their check (as they are typed, beside their red borders).</summary>
        private void ShowFieldErrors()
        {
            // Cleared first, so only the current failures are listed.
            ValidationErrorList.Clear();
            if (!IsFolderValid) ValidationErrorList.Add("The folder does not exist");
            if (!IsFileValid) ValidationErrorList.Add("The file name is not valid");
            if (!IsRangeValid) ValidationErrorList.Add("The waveform range is not valid");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before disposing the list. The null-conditional calls cover the
                // vehicle editors, which exist only in automotive mode and then only one at a
                // time.
                FileTypeVm.PropertyChanged -= OnFileTypeChanged;
                FileTypeVm.Dispose();
                SaveVehicleDetailsVm?.Dispose();
                VehicleDetailsPropertiesViewModelVm?.Dispose();
                TestAndMeasurementDialogComponentViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
