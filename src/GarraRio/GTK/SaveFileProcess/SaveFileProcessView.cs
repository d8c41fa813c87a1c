/*
 * Builds the body of a save-file dialog over a SaveFileProcessViewModel. A left column of inputs
 * holds the folder, file name, file type, waveform selection, buffer range, file-size details,
 * validation messages and buttons. Beside it sits a side view, either vehicle details or a
 * test-and-measurement component, chosen by IsAutomotive. The constructor sizes the box, builds
 * every widget and only then attaches bindings. View-model notifications update the widgets, and
 * entry Changed events write text back into view-model properties. Validity is shown by swapping
 * CSS classes on the entries, and the error list is rebuilt whenever the view model's collection
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Oem;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.SaveFileProcess;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.VehicleDetails;
using GarraRioViews;
using Gdk;
using Gtk;
using GLib;
using static GarraRio.GTK.Helpers.Definitions.Dimensions;


namespace GarraRio.GTK.SaveFileProcess
{
    public class SaveFileProcessView : ResizableLightBoxView
    {
        /// <summary>
        /// Resolved in the constructor and used to create the side view and the file-type chooser
        /// from their view models.
        /// </summary>
        private readonly IViewLocator _viewLocator;
        /// <summary>
        /// Used only by UpdateFileSize to fetch the format strings for the file-details text.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        /// <summary>
        /// Assigned once in the constructor; every binding, handler and child view reads from it.
        /// </summary>
        private SaveFileProcessViewModel _viewModel;
        /// <summary>
        /// Horizontal selection row bound to SelectedRange and RangeChoices; shown and hidden
        /// together with the range box.
        /// </summary>
        private MultiStateListRow<SaveFileProcessViewModel> _resolution;
        private Grid _grid;
        private Grid _inputElements;
        private Grid _buttonGrid;
        private Label _selectFolder;
        private Entry _folderEntry;
        private Box _rangeBox;
        private Label _fileTypeLabel;
        private ThemedImageLabelButton _browseButton;
        private Label _waveformResolutionLabel;
        private Label _fileNameLabel;
        private Label _requiredForUploadLabel;
        private Entry _fileNameEntry;
        private PlaceholderEntry _manyBuffersRangeEntry;
        private FixedSizedTextBox _fileDetailsText;
        private ThemedImageLabelButton _saveButton;
        /// <summary>
        /// Always constructed in CreateNavigationSection, but attached to the grid, themed and
        /// bound to its command only when _saveAndUploadEnabled is true.
        /// </summary>
        private ThemedImageLabelButton saveAndUploadButton_;
        /// <summary>
        /// Set only in the automotive branch of the constructor, so it stays false for other
        /// dialogs. It must be set before ConstructWidgets, because the navigation layout and the
        /// styling read it.
        /// </summary>
        private readonly bool _saveAndUploadEnabled;
        private FixedButton _cancelButton;
        /// <summary>
        /// Fixed localized heading placed above _validationMessage_list inside _validation.
        /// </summary>
        private FixedSizedTextBox _validationMessage;
        /// <summary>
        /// Holds one row per entry of ValidationErrorList and is rebuilt from scratch by
        /// UpdateValidationError.
        /// </summary>
        private ListBox _validationMessage_list;
        /// <summary>
        /// Vertical box holding the heading and the error list; its visibility follows
        /// ValidationMessageVisible.
        /// </summary>
        private Box _validation;
        
        /// <summary>
        /// Widgets are built before InitializeFilePathSection, because the bindings and event
        /// handlers attached there reference those fields. The size limits are set first so the
        /// layout starts inside them.
        /// </summary>
        public SaveFileProcessView(SaveFileProcessViewModel viewModel) 
            : base(viewModel)
        {
            _viewModel = viewModel;
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            if (_viewModel.IsAutomotive)
            {
                // The flag defaults to false when unset, which hides the save-and-upload button
                // and the required-for-upload note.
                _saveAndUploadEnabled = FeatureFlag.IsEnabled("SaveAndUploadEnabled", false);
                var vdHeightOffset = 0;
                // The offset grows with the vehicle channel count. For example, 4 channels give 27
                // * 4 = 108 extra pixels; with no details view model or zero channels it stays 0.
                vdHeightOffset = SetVdHeightOffSet(vdHeightOffset);
                // A non-empty FeatureFlag value decides the expanded-details setting; otherwise
                // AppFeatures does. AddVehicleDetailsSection repeats the same test, so the chosen
                // height and the chosen details view agree.
                var expandedVehicleDetailsEnabled = FeatureFlag.GetValue("ExpandedVehicleDetailsEnabled") != string.Empty
                    ? FeatureFlag.IsEnabled("ExpandedVehicleDetailsEnabled", false)
                    : AppFeatures.FeatureSupported("ExpandedVehicleDetailsEnabled", false);
                // With the expanded view and 4 channels the limit is 675 + 108 = 783; without it,
                // 600 + 108 = 708.
                MaxHeight = expandedVehicleDetailsEnabled ? 675 + vdHeightOffset : 600 + vdHeightOffset;
                MaxWidth = 1140;
            }
            else
            {
                // Non-automotive dialogs use fixed limits with no channel-dependent offset.
                MaxWidth = 1050;
                MaxHeight = 560;
            }
            ConstructWidgets();
            InitializeFilePathSection();
            // ShowAll runs first, so that the rows the first round of notifications hides stay
            // hidden.
            ShowAll();
            // Invalidate runs after the bindings are attached, so the first round of property
            // notifications reaches the new widgets and sets their initial text, borders,
            // sensitivity and visibility.
            _viewModel.Invalidate();
        }

        /// <summary>
        /// Once the view sits inside a window, Save becomes that window's default widget;
        /// _saveButton was built with CanDefault = true for this. GetGtkWindow gives null while the
        /// view is not yet in a window, so nothing is set then.
        /// </summary>
        protected override void OnParentSet(Widget previous_parent)
        {
            var window = this.GetGtkWindow();
            if (window != null)
            {
                window.Default = _saveButton;
            }
            base.OnParentSet(previous_parent);
        }

        /// <summary>
        /// Wires the view model and widgets in both directions. Property notifications call the
        /// handler methods below, and button observers run view-model commands. Their subscriptions
        /// go into Disposables. The plain += handlers are removed again in Dispose.
        /// </summary>
        private void InitializeFilePathSection()
        {
            Disposables.Add(Title.Localize(_viewModel.TitleResourceString));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.FileSize, FileSizeUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsRangeValid, RangeValidUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsFileValid, FileValidUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsFolderValid, FolderValidUpdated));
            // Save's sensitivity follows IsSaveEnabled, so the Return shortcut in
            // OnKeyPressedInEntry acts on the same button the user sees.
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsSaveEnabled, SaveButtonSensitive));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsFileInputEnabled, InputEnabled));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.FolderName, FolderNameUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.FileName, FileNameUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Range, BuffersRangeUpdated));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsBufferRangeSelectorVisible, IsBufferRangeSelectorVisible));
            // IsBufferRangeInputEnabled switches the sensitivity of the whole range box, which
            // contains the range entry.
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsBufferRangeInputEnabled, ButtonSensitive));
            Disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ValidationMessageVisible, ValidationMessageVisible));
            // The save-and-upload command is bound under the same flag that attaches the button to
            // the grid.
            if (_saveAndUploadEnabled)
            {
                Disposables.Add(saveAndUploadButton_.AttachObserver(_viewModel.SaveAndUpload));
            }
            Disposables.Add(_browseButton.AttachObserver(_viewModel.FolderFinder));
            Disposables.Add(_cancelButton.AttachObserver(_viewModel.Cancel));
            Disposables.Add(_saveButton.AttachObserver(_viewModel.Save));
            // The range entry has its own handler, which reads the PlaceholderEntry's Text; the
            // other two entries share OnEntryChanged.
            _manyBuffersRangeEntry.Changed += OnManyBuffersRangeEntryChanged;
            _folderEntry.Changed += OnEntryChanged;
            _fileNameEntry.Changed += OnEntryChanged;
            // Return in any of the three entries triggers Save.
            _fileNameEntry.KeyPressEvent += OnKeyPressedInEntry;
            _folderEntry.KeyPressEvent += OnKeyPressedInEntry;
            _manyBuffersRangeEntry.KeyPressEvent += OnKeyPressedInEntry;
            _viewModel.ValidationErrorList.CollectionChanged += OnValidationErrorListUpdated;
            // Fills the list once from its current contents, since CollectionChanged reports only
            // later changes.
            UpdateValidationError();
        }

        private void OnValidationErrorListUpdated(object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateValidationError();
        }

        private void ValidationMessageVisible(bool isVisible)
        {
            _validation.Visible = isVisible;
        }

        /// <summary>
        /// The range box, selection row, waveform label and file-details text are shown and hidden
        /// as one group.
        /// </summary>
        private void IsBufferRangeSelectorVisible(bool isVisible)
        {
            _rangeBox.Visible = isVisible;
            _resolution.Visible = isVisible;
            _waveformResolutionLabel.Visible = isVisible;
            _fileDetailsText.Visible = isVisible;
        }

        private void ButtonSensitive(bool isSensitive)
        {
            _rangeBox.Sensitive = isSensitive;
        }
        /// <summary>
        /// The outer grid must exist before the input column and side view are attached to it.
        /// Styling runs last because it themes widgets created in the earlier steps.
        /// </summary>
        private void ConstructWidgets()
        {
            CreateGridWidget();
            CreateInputElements();
            CreateSideSection();
            AdjustDisplayStyles();
        }

        /// <summary>
        /// The automotive dialog gets the vehicle-details view in column 1; any other dialog gets
        /// the test-and-measurement component there. Both branches pass the same size to
        /// AdjustSize.
        /// </summary>
        private void CreateSideSection()
        {
            if (_viewModel.IsAutomotive)
            {
                AddVehicleDetailsSection();
                AdjustSize(1140, 600);
            }
            else
            {
                AddWaveformResolutionAndSelectorSections();
                AdjustSize(1140, 600);
            }
        }

        /// <summary>
        /// Fills its text at once through UpdateFileSize, then sits in row 10, spanning both
        /// columns under the range box.
        /// </summary>
        private void CreateFileDetailsSection()
        {
            _fileDetailsText = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Vexpand = false,
                MarginLeft = 9,
                MarginTop = 5
            };
            Disposables.Add(_fileDetailsText);
            UpdateFileSize();
            _inputElements.Attach(_fileDetailsText, 0, 10, 2, 1);
        }

        /// <summary>
        /// Destroys every current row and inserts one row per error, in list order. The children
        /// are copied to an array first so removal does not disturb the sequence being walked.
        /// ShowAll is needed because newly created rows start hidden.
        /// </summary>
        private void UpdateValidationError()
        {
            var children = _validationMessage_list.Children.ToArray();
            foreach (var child in children)
            {
                _validationMessage_list.Remove(child);
                child.Destroy();
            }

            for (int i = 0; i < _viewModel.ValidationErrorList.Count; i++)
            {
                _validationMessage_list.Insert(GetItem(_viewModel.ValidationErrorList[i]), i);
            }
            _validationMessage_list.ShowAll();
        }

        /// <summary>
        /// Builds a row that can neither be selected nor activated. Its wrapping, left-aligned
        /// label receives the error text through Localize, and that binding is kept in Disposables.
        /// </summary>
        private ListBoxRow GetItem(string text)
        {
            var item = new ListBoxRow
            {
                Activatable = false,
                Selectable = false
            };

            var label = new Label
            {
                Xalign = 0,
                Wrap = true
            };
            Disposables.Add(label.Localize(text));
            item.Add(label);

            return item;
        }

        /// <summary>
        /// Builds the bottom button area in row 12 of the input column. Its columns are
        /// homogeneous, so buttons placed side by side share the width equally.
        /// </summary>
        private void CreateNavigationSection()
        {
            _buttonGrid = new Grid
            {
                ColumnHomogeneous = true,
                RowHomogeneous = false,
                Name = "NavigationButtonsGrid",
                Vexpand = true,
                Valign = Align.End,
                Hexpand = false,
                Halign = Align.Fill,
                WidthRequest = 360,
                ColumnSpacing = 10,
                MarginLeft = 9,
                MarginBottom = 5
            };
            _inputElements.Attach(_buttonGrid, 0, 12, 2, 1);

            // The save-and-upload button uses a fixed 22 by 22 icon size, while Save and Browse
            // use ImageButtonSize.
            saveAndUploadButton_ = new ThemedImageLabelButton("CommonTerms.SaveAndUpload", "IconsImages.MoreTools_WaveformLibrary_alpha_216x136", PositionType.Right, false, 22, 22, Align.Center, Align.Center)
            {
                WidthRequest = 120,
                HeightRequest = 52,
                Name = "SaveAndUploadButton",
                Halign = Align.Start,
                Valign = Align.End
            };

            _saveButton = new ThemedImageLabelButton("CommonTerms.Save", "IconsImages.MoreTools_Save_alpha_216x136", PositionType.Right, false, ImageButtonSize.Width, ImageButtonSize.Height, Align.Center, Align.Center)
            {
                WidthRequest = 120,
                HeightRequest = 52,
                Name = "SaveButton",
                Halign = Align.Start,
                Valign = Align.End,
                CanDefault = true
            };

            _cancelButton = new FixedButton(true, true)
            {
                Name = "CancelButton",
                HeightRequest = 52,
                WidthRequest = 120,
                Halign = Align.End,
                Sensitive = true,
                Valign = Align.End
            };
            _requiredForUploadLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.End,
                HeightRequest = 15,
                MarginBottom = 5
            };
            _validationMessage = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Vexpand = false,
                MarginTop = 10
            };
            // The heading text comes from a fixed resource key; only the list below it changes
            // with the errors.
            Disposables.Add(_validationMessage.Localize("LoadAndSave.ValidationMessage"));
            Disposables.Add(_validationMessage);

            _validationMessage_list = new ListBox()
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Vexpand = false,
                MarginTop = 5,
                MarginLeft = 10,
                SelectionMode = SelectionMode.None
            };
            Disposables.Add(_validationMessage_list);

            _validation = new Box(Orientation.Vertical, 0) 
            {
                Halign = Align.Start,
                Valign = Align.Start,
                Vexpand = false,
                MarginTop = 10,
                MarginBottom = 5
            };
            Disposables.Add(_validation);

            _validation.PackStart(_validationMessage, false, false, 0);
            _validation.PackStart(_validationMessage_list, false, false, 0);

            Disposables.Add(_requiredForUploadLabel.Localize("LoadAndSave.RequiredForUploadLabel"));
            Disposables.Add(_cancelButton.Localize("CommonTerms.Cancel"));
            Disposables.Add(_cancelButton);

            // With save-and-upload the grid has three columns: validation messages, the
            // required-for-upload note, then the three buttons side by side. Without it the
            // validation messages sit above save and cancel, and the note is not attached.
            if (_saveAndUploadEnabled)
            {
                _buttonGrid.Attach(_validation, 0, 0, 3, 1);
                _buttonGrid.Attach(_requiredForUploadLabel, 0, 1, 3, 1);
                _buttonGrid.Attach(saveAndUploadButton_, 0, 2, 1, 1);
                _buttonGrid.Attach(_saveButton, 1, 2, 1, 1);
                _buttonGrid.Attach(_cancelButton, 2, 2, 1, 1);
            }
            else
            {
                _buttonGrid.Attach(_validation, 0, 10, 2, 1);
                _buttonGrid.Attach(_saveButton, 0, 11, 1, 1);
                _buttonGrid.Attach(_cancelButton, 1, 11, 1, 1);
            }
        }

        /// <summary>
        /// Keeps an entry carrying exactly one of the two border classes. For example, no_error =
        /// false removes has-no-error-border if present and adds has-error-border. The matching CSS
        /// rules are defined in AdjustDisplayStyles.
        /// </summary>
        private void UpdateDisplay(Entry entry, bool no_error)
        {
            if(entry == null) return;

            if (no_error)
            {
                if (entry.StyleContext.HasClass("has-error-border"))
                {
                    entry.StyleContext.RemoveClass("has-error-border");
                }
                entry.StyleContext.AddClass("has-no-error-border");
            }
            else
            {
                if (entry.StyleContext.HasClass("has-no-error-border"))
                {
                    entry.StyleContext.RemoveClass("has-no-error-border");
                }
                entry.StyleContext.AddClass("has-error-border");
            }
        }

        /// <summary>
        /// Same class swap as the Entry overload, for the range entry's PlaceholderEntry type.
        /// </summary>
        private void UpdateDisplay(PlaceholderEntry entry, bool no_error)
        {
            if(entry == null) return;

            if (no_error)
            {
                if (entry.StyleContext.HasClass("has-error-border"))
                {
                    entry.StyleContext.RemoveClass("has-error-border");
                }
                entry.StyleContext.AddClass("has-no-error-border");
            }
            else
            {
                if (entry.StyleContext.HasClass("has-no-error-border"))
                {
                    entry.StyleContext.RemoveClass("has-no-error-border");
                }
                entry.StyleContext.AddClass("has-error-border");
            }
        }

        /// <summary>
        /// ConnectBefore makes this run before the entry's own key handling. Because RetVal is
        /// never set, the key press still continues to the default handlers afterwards.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnKeyPressedInEntry(object o, KeyPressEventArgs args)
        {
            if ((Gdk.Key)args.Event.Key == Gdk.Key.Return)
            {
                _saveButton.Click();
            }
        }

        /// <summary>
        /// Dispatches on the Name given to each entry when it was created: "RangeEntry",
        /// "FolderEntry" or "FileEntry". Any other name changes no property, but the file-size text
        /// is still refreshed. The refresh runs right away rather than waiting for a FileSize
        /// notification.
        /// </summary>
        private void OnEntryChanged(object o, System.EventArgs args)
        {
            if (!(o is Entry entry)) return;
                
            switch (entry.Name)
            {
                case "RangeEntry":
                    _viewModel.Range = _manyBuffersRangeEntry.Text;
                    break;
                case "FolderEntry":
                    _viewModel.FolderName = _folderEntry.Buffer.Text;
                    break;
                case "FileEntry":
                    _viewModel.FileName = _fileNameEntry.Buffer.Text;
                    break;
            }
            UpdateFileSize();
        }
        /// <summary>
        /// Copies the range text into the view model and refreshes the details text, as
        /// OnEntryChanged does for the other entries.
        /// </summary>
        private void OnManyBuffersRangeEntryChanged(object o, System.EventArgs args)
        {
            if (!(o is PlaceholderEntry entry)) return;

            _viewModel.Range = entry.Text;
            UpdateFileSize();
        }
        private void SaveButtonSensitive(bool isSensitive)
        {
            _saveButton.Sensitive = isSensitive;
        }

        /// <summary>
        /// Only the folder and file-name entries follow IsFileInputEnabled; the range entry follows
        /// IsBufferRangeInputEnabled through the range box.
        /// </summary>
        private void InputEnabled(bool isEnabled)
        {
            _folderEntry.Sensitive = isEnabled;
            _fileNameEntry.Sensitive = isEnabled;
        }

        /// <summary>
        /// Writes only when the text differs. A value the user just typed, echoed back by the view
        /// model, therefore leaves the entry as it is.
        /// </summary>
        private void BuffersRangeUpdated(string rangeString)
        {
            if (_manyBuffersRangeEntry == null) return;
            if (_manyBuffersRangeEntry.Text != rangeString)
            {
                _manyBuffersRangeEntry.Text = rangeString;
            }
        }

        /// <summary>
        /// Same compare-before-write rule as BuffersRangeUpdated, applied to the entry's buffer.
        /// </summary>
        private void FileNameUpdated(string fileNameText)
        {
            if (_fileNameEntry == null) return;
            if (_fileNameEntry.Buffer.Text != fileNameText)
            {
                _fileNameEntry.Buffer.Text = fileNameText;
            }
        }

        private void FolderNameUpdated(string folderNameText)
        {
            if (_folderEntry == null) return;
            if (_folderEntry.Buffer.Text != folderNameText)
            {
                _folderEntry.Buffer.Text = folderNameText;
            }
        }

        /// <summary>
        /// Each validity flag maps to the border classes of one entry through UpdateDisplay: true
        /// gives the normal border, false the error border.
        /// </summary>
        private void RangeValidUpdated(bool rangevalid)
        {
            UpdateDisplay(_manyBuffersRangeEntry, rangevalid);
        }
        private void FileValidUpdated(bool filevalid)
        {
            UpdateDisplay(_fileNameEntry, filevalid);
        }
        private void FolderValidUpdated(bool foldervalid)
        {
            UpdateDisplay(_folderEntry, foldervalid);
        }

        /// <summary>
        /// The new value itself is ignored; UpdateFileSize reads FileSize, IsManyFiles and
        /// FileCount from the view model again.
        /// </summary>
        private void FileSizeUpdated(EngineeringNumber obj)
        {
            UpdateFileSize();
        }

        /// <summary>
        /// Picks the format string by IsManyFiles. The many-files format receives FileCount as {0}
        /// and FileSize as {1}; the one-file format receives FileSize as {0}. The strings come from
        /// the localizer by key.
        /// </summary>
        private void UpdateFileSize()
        {
            if (_viewModel.IsManyFiles)
            {
                _fileDetailsText.Text = string.Format(_localizer.GetString("CommonTerms.SaveProcess.ManyFiles"), _viewModel.FileCount, _viewModel.FileSize);
            }
            else
            {
                _fileDetailsText.Text = string.Format(_localizer.GetString("CommonTerms.SaveProcess.OneFile"), _viewModel.FileSize);
            }
        }

        /// <summary>
        /// Returns 27 * ChannelCount when a details view model exists and has channels. Otherwise
        /// the passed value comes back unchanged. For example, 3 channels give 81.
        /// </summary>
        private int SetVdHeightOffSet(int vdHeightOffset)
        {
            if (_viewModel.VehicleDetailsPropertiesViewModelVm != null)
            {
                if (_viewModel.VehicleDetailsPropertiesViewModelVm?.ChannelCount != 0)
                {
                    vdHeightOffset = 27 * _viewModel.VehicleDetailsPropertiesViewModelVm.ChannelCount;
                }
            }

            return vdHeightOffset;
        }

        /// <summary>
        /// Creates either the expanded SaveVehicleDetailsView or the VehicleDetailsPropertiesView,
        /// using the same flag test as the constructor. The result goes into column 1, row 0 of the
        /// outer grid, beside the input column. Only the expanded view gets a right margin.
        /// </summary>
        private void AddVehicleDetailsSection()
        {
            Widget vehicleDetailsView;

            var expandedVehicleDetailsEnabled = FeatureFlag.GetValue("ExpandedVehicleDetailsEnabled") != string.Empty
                ? FeatureFlag.IsEnabled("ExpandedVehicleDetailsEnabled", false)
                : AppFeatures.FeatureSupported("ExpandedVehicleDetailsEnabled", false);

            if (expandedVehicleDetailsEnabled)
            {
                vehicleDetailsView = _viewLocator
                    ?.CreateView(_viewModel.SaveVehicleDetailsVm.GetType(), _viewModel.SaveVehicleDetailsVm) as
                    SaveVehicleDetailsView;

                vehicleDetailsView.MarginTop = 5;
                vehicleDetailsView.MarginRight = 5;
                vehicleDetailsView.MarginLeft = 15;
                vehicleDetailsView.Halign = Align.Fill;
                vehicleDetailsView.Hexpand = true;
            }
            else
            {
                vehicleDetailsView = _viewLocator
                    ?.CreateView(_viewModel.VehicleDetailsPropertiesViewModelVm.GetType(),
                        _viewModel.VehicleDetailsPropertiesViewModelVm) as VehicleDetailsPropertiesView;

                vehicleDetailsView.MarginTop = 5;
                vehicleDetailsView.MarginLeft = 15;
                vehicleDetailsView.Halign = Align.Fill;
                vehicleDetailsView.Hexpand = true;
            }

            Disposables.Add(vehicleDetailsView);
            _grid.Attach(vehicleDetailsView, 1, 0, 1, 1);
        }

        /// <summary>
        /// Layout properties are set only when the created view has the expected type. Either way,
        /// the result is added to Disposables and attached in column 1, beside the input column.
        /// </summary>
        private void AddWaveformResolutionAndSelectorSections()
        {
            var testAndMeasurementDialogComponentView = _viewLocator?.CreateView(
                    _viewModel.TestAndMeasurementDialogComponentViewModel.GetType(),
                    _viewModel.TestAndMeasurementDialogComponentViewModel) as
                TestAndMeasurementDialogComponentView;
            if (testAndMeasurementDialogComponentView != null)
            {
                testAndMeasurementDialogComponentView.Halign = Align.Fill;
                testAndMeasurementDialogComponentView.Valign = Align.End;
                testAndMeasurementDialogComponentView.Hexpand = true;
                testAndMeasurementDialogComponentView.Vexpand = true;
            }

            Disposables.Add(testAndMeasurementDialogComponentView);
            _grid.Attach(testAndMeasurementDialogComponentView, 1, 0, 1, 1);
        }
        
        /// <summary>
        /// The outer grid goes into the base class's Content: column 0 holds the inputs and column
        /// 1 holds the side view.
        /// </summary>
        private void CreateGridWidget()
        {
            _grid = new Grid();
            Disposables.Add(_grid);
            Content.Add(_grid);
        }

        /// <summary>
        /// Rows of the input column: 0 browse, 1 to 2 folder, 3 to 4 file name, 5 to 6 file type, 7
        /// to 8 waveform selection, 9 range, 10 file details, 12 buttons. Grid rows, not the order
        /// of these calls, decide placement, so the file-type rows can be created last.
        /// </summary>
        private void CreateInputElements()
        {
            _inputElements = new Grid
            {
                ColumnHomogeneous = false,
                Name = "SaveSectionGrid",
                Vexpand = false,
                Valign = Align.Fill,
                Hexpand = false,
                Halign = Align.Start,
                MarginLeft = 9,
                MarginTop = 5,
                MarginRight = 15,
                WidthRequest = 360
            };
            CreateSelectFolderButton();
            CreateSelectFolderSection();
            CreateFileNameSection();
            CreateFileNameEntry();
            CreateWaveFormResolutionSection();
            CreateBufferRangeInput();
            CreateFileDetailsSection();
            CreateNavigationSection();
            CreateFileTypeSelection();
            _grid.Attach(_inputElements, 0, 0, 1, 1);
        }
        
        /// <summary>
        /// If no chooser view of the expected type is produced, this returns before creating the
        /// label, so neither the chooser nor its label appears.
        /// </summary>
        private void CreateFileTypeSelection()
        {
            if (!(_viewLocator?.CreateView(_viewModel.FileTypeVm.GetType(), _viewModel.FileTypeVm) is FileTypeAutoCompleteListBox fileTypeChoice))
            {
                return;
            }

            fileTypeChoice.Halign = Align.Fill;
            fileTypeChoice.Hexpand = false;
            fileTypeChoice.Valign = Align.Center;
            fileTypeChoice.Vexpand = false;
            fileTypeChoice.HeightRequest = 22;
            fileTypeChoice.WidthRequest = 360;
            fileTypeChoice.MarginLeft = 9;
            fileTypeChoice.MarginBottom = 5;
            _inputElements.Attach(fileTypeChoice, 0, 6, 2, 1);
            Disposables.Add(fileTypeChoice);
            
            _fileTypeLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                MarginLeft = 9,
                MarginTop = 5,
                MarginBottom = 5
            };
            
            Disposables.Add(_fileTypeLabel.Localize("CommonTerms.SaveProcess.FileTypeLabel"));
            _inputElements.Attach(_fileTypeLabel, 0, 5, 2, 1);
        }
        
        /// <summary>
        /// The browse button takes only column 0 of row 0; its observer, bound later, runs the view
        /// model's FolderFinder command.
        /// </summary>
        private void CreateSelectFolderButton()
        {
            _browseButton = new ThemedImageLabelButton("LoadAndSave.Browse", "IconsImages.MoreTools_Open_alpha_216x88", PositionType.Right, false, ImageButtonSize.Width, ImageButtonSize.Height, Align.Center, Align.Center)
            {
                Name = "SelectFolderButton",
                HeightRequest = 52,
                WidthRequest = 135,
                MarginLeft = 9,
                MarginTop = 5,
                MarginBottom = 5,
                Halign = Align.Start
            };
            _inputElements.Attach(_browseButton, 0, 0, 1, 1);
        }

        private void CreateSelectFolderSection()
        {
            _selectFolder = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                MarginLeft = 9,
                MarginTop = 5,
                MarginBottom = 5
            };
            Disposables.Add(_selectFolder.Localize("CommonTerms.SelectedFolderPath"));
            _inputElements.Attach(_selectFolder, 0, 1, 2, 1);
            
            _folderEntry = new Entry
            {
                Name = "FolderEntry",
                HeightRequest = 22,
                MarginLeft = 9,
                MarginBottom = 5,
                Halign = Align.Fill
            };
            _inputElements.Attach(_folderEntry, 0, 2, 2, 1);
        }

        private void CreateFileNameEntry()
        {
            _fileNameEntry = new Entry
            {
                Halign = Align.Fill,
                Valign = Align.Center,
                Vexpand = false,
                MarginLeft = 9,
                MarginBottom = 5,
                Name = "FileEntry",
                HeightRequest = 22
            };
            _inputElements.Attach(_fileNameEntry, 0, 4, 2, 1);
        }

        private void CreateFileNameSection()
        {
            _fileNameLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                MarginLeft = 9,
                MarginTop = 5,
                MarginBottom = 5
            };
            Disposables.Add(_fileNameLabel.Localize("CommonTerms.FileName"));
            _inputElements.Attach(_fileNameLabel, 0, 3, 2, 1);
        }

        private void CreateWaveFormResolutionSection()
        {
            _waveformResolutionLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                MarginLeft = 9,
                MarginTop = 5,
                MarginBottom = 5
            };
            Disposables.Add(_waveformResolutionLabel.Localize("CommonTerms.WaveformSelection"));
            _inputElements.Attach(_waveformResolutionLabel, 0, 7, 2, 1);

            // Bound to SelectedRange with choices from RangeChoices, and given a resource-key
            // pattern containing a {0} placeholder.
            _resolution = new MultiStateListRow<SaveFileProcessViewModel>(_viewModel, vm => vm.SelectedRange,
                vm => vm.RangeChoices, "LoadAndSave.SavePreference.{0}",
                null, MultiStateListOrientation.Horizontal)
            {
                Halign = Align.Fill,
                Hexpand = false,
                Valign = Align.Start,
                Vexpand = false,
                HeightRequest = 22,
                MarginLeft = 9,
                MarginBottom = 5
            };
            Disposables.Add(_resolution);
            _inputElements.Attach(_resolution, 0, 8, 2, 1);
        }

        /// <summary>
        /// The range entry is packed to fill the horizontal range box, and the box rather than the
        /// entry is attached to the grid. The visibility and sensitivity bindings therefore act on
        /// the box. The placeholder is passed as a resource key with LocalizePlaceholderText set.
        /// </summary>
        private void CreateBufferRangeInput()
        {
            _manyBuffersRangeEntry = new PlaceholderEntry
            {
                Name = "RangeEntry",
                Visible = false,
                Halign = Align.Fill,
                Valign = Align.Center,
                HeightRequest = 22,
                LocalizePlaceholderText = true,
                PlaceholderText = "LoadAndSave.CustomSaveBufferRanges",
                FontSize = FontSizeVariables.MediumFontSize,
                Hexpand = false,
                Vexpand = false
            };

            _rangeBox = new Box(Orientation.Horizontal, 0)
            {
                HeightRequest = 22,
                MarginLeft = 9,
                Valign = Align.Start,
                Hexpand = false,
                Vexpand = false
            };

            _rangeBox.PackStart(_manyBuffersRangeEntry, true, true, 0);

            _inputElements.Attach(_rangeBox, 0, 9, 2, 1);
        }

        /// <summary>
        /// Themes the dialog's widgets from a CSS template whose {{...}} placeholders are filled by
        /// the theme provider. The same classes give the browse, save and save-and-upload buttons a
        /// common look and supply the entry border states used by UpdateDisplay.
        /// </summary>
        private void AdjustDisplayStyles()
        {
            string variableStyleCss = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};


.icon_button,
.icon_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.icon_button:hover,
.icon_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.icon_button:active,
.icon_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.icon_button:{{$disabled}},
.icon_button:{{$disabled}} * {
  border-color: {{ButtonDisabledBorderColor}};
}

.has-error-border{
  border: 1px solid {{CalculatorTextBoxErrorColor}};
  color: {{CalculatorTextBoxErrorColor}};
  font-size: {{$mediumFont}};
  padding: 2px;
}

.has-error-border:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}

.has-no-error-border{
  border: 1px solid {{ButtonNormalBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
  font-size: {{$mediumFont}};
  padding: 2px;
}

.has-no-error-border:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}

.has-no-error-border:{{$disabled}} {
  color: {{TextDisabledForegroundColor}};
  border: 1px solid {{ButtonDisabledBorderColor}};
}

.validation-message{
  color: {{CalculatorTextBoxErrorColor}};
}
";

            // Gives the {{$disabled}} placeholder two candidates: "insensitive" paired with GTK
            // 3.18, and "disabled" with no version. GTK named the state pseudo-class :insensitive
            // before 3.20 and :disabled from 3.20.
            var disablevariableList = new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            };
            var variableEngine = new VariableSubstitutionEngine();
            variableEngine.Define("disabled", disablevariableList);
            
            var styleSheetProcessor = new ThemeCssProvider(variableStyleCss, variableEngine);

            styleSheetProcessor.ThemeWidget(_browseButton, "icon_button");
            // The entries start with the no-error class, so UpdateDisplay always finds one of the
            // two classes to swap.
            styleSheetProcessor.ThemeWidget(_manyBuffersRangeEntry, "has-no-error-border");
            styleSheetProcessor.ThemeWidget(_fileNameEntry, "has-no-error-border");
            styleSheetProcessor.ThemeWidget(_folderEntry, "has-no-error-border");
            styleSheetProcessor.ThemeWidget(_saveButton, "icon_button");
            styleSheetProcessor.ThemeWidget(_validationMessage, "validation-message");
            styleSheetProcessor.ThemeWidget(_validationMessage_list, "validation-message");

            // The save-and-upload button is themed under the same flag that shows it.
            if (_saveAndUploadEnabled)
            {
                styleSheetProcessor.ThemeWidget(saveAndUploadButton_, "icon_button");
            }

            // velbebex_medium_font_size is not defined in the template above, so its rule comes
            // from elsewhere in the theme.
            styleSheetProcessor.ThemeWidget(_selectFolder, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_fileNameLabel, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_requiredForUploadLabel, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_fileTypeLabel, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_waveformResolutionLabel, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_fileDetailsText, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_validationMessage, "velbebex_medium_font_size");
            styleSheetProcessor.ThemeWidget(_validationMessage_list, "velbebex_medium_font_size");
        }

        /// <summary>
        /// Returning true marks every button release as handled, so it does not propagate to parent
        /// widgets.
        /// </summary>
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            return true;
        }
        
        /// <summary>
        /// Removes the += handlers added in InitializeFilePathSection. The unsubscription from
        /// ValidationErrorList matters most, because that collection belongs to the view model and
        /// would otherwise keep a reference to this view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _manyBuffersRangeEntry.Changed -= OnManyBuffersRangeEntryChanged;
                _folderEntry.Changed -= OnEntryChanged;
                _fileNameEntry.Changed -= OnEntryChanged;
                _fileNameEntry.KeyPressEvent -= OnKeyPressedInEntry;
                _folderEntry.KeyPressEvent -= OnKeyPressedInEntry;
                _manyBuffersRangeEntry.KeyPressEvent -= OnKeyPressedInEntry;
                _viewModel.ValidationErrorList.CollectionChanged -= OnValidationErrorListUpdated;
            }
            base.Dispose(disposing);
        }
    }
}
