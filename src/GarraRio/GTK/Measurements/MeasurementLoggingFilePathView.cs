/*
 * Shows an editable log file name with a title label and a folder-picker button, and keeps the
 * entry text and the view model's FileName in sync in both directions. The constructor runs
 * SetupUI before SetupBindings because the bindings need the widgets that SetupUI creates. Changes
 * to the view model's FileName, IsEnabled and IsFileValid reach the entry through AttachMethodUp
 * callbacks. Insert and delete events in the entry push the buffer text back to the view model.
 * Each direction compares the values before writing, so an update coming back from the other side
 * stops there. The entry's border switches between the "valid" and "invalid" CSS classes.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Measurements;
using System;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Measurements
{
  public class MeasurementLoggingFilePathView : Gtk.Grid
  {
    private readonly MeasurementLoggingFilePathViewModel _viewModel;

    private NoClickThroughEntry _fileNameEntry;
    private ThemedImageButton _selectFileNameButton;
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    private Gtk.Label _fileNameTitleLabel;

    public MeasurementLoggingFilePathView(
      MeasurementLoggingFilePathViewModel viewModel)
    {
      _viewModel = viewModel;

      SetupUI();
      SetupBindings();
    }

    private void SetupUI()
    {
      MarginBottom = 15;
      Vexpand = false;
      Hexpand = true;
      Halign = Gtk.Align.Fill;
      ColumnHomogeneous = true;

      // Created without text; SetupBindings fills it through a localization binding.
      _fileNameTitleLabel = new Gtk.Label { Halign = Gtk.Align.Start, MarginBottom = 5 }.DisposeWith(_disposables);

      // Initial text and sensitivity are copied once from the view model; later changes arrive
      // through the AttachMethodUp callbacks in SetupBindings.
      _fileNameEntry = new NoClickThroughEntry
      {
        HeightRequest = 22,
        Text = _viewModel.FileName,
        Sensitive = _viewModel.IsEnabled,
        HasFrame = true,
        WidthChars = 5,
      }.DisposeWith(_disposables);

      _selectFileNameButton = new ThemedImageButton("IconsImages.Actions_Open_104x64", false, 26, 16, Gtk.Align.Center, Gtk.Align.Center)
        .DisposeWith(_disposables);
      _selectFileNameButton.MarginLeft = 8;
      _selectFileNameButton.HeightRequest = 22;
      _selectFileNameButton.Bordered = true;
      _selectFileNameButton.Rounded = true;

      // With ColumnHomogeneous set, the title spans all three equal columns, the entry takes two
      // of them and the button takes the third.
      Attach(_fileNameTitleLabel, 0, 0, 3, 1);
      Attach(_fileNameEntry, 0, 1, 2, 1);
      Attach(_selectFileNameButton, 2, 1, 1, 1);

      UpdateStyles();
    }

    private void UpdateStyles()
    {
      using var themedCssProvider = new ThemedCssProvider();
      // The two classes differ only in their border colour placeholder, so switching class changes
      // just the border.
      using var themedStyle = new ThemeCssProvider(
        "\r\n        .invalid {\r\n          border-color: {{TextBoxErrorBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 1\r\n        }\r\n\r\n" +
        "        .valid {\r\n          border-color: {{TextBoxEnabledBorderColor}};\r\n          border-style: solid;\r\n          border-width: 1px;\r\n          color: {{MainWindowForegroundColor}};\r\n          font-size: {{$mediumFont}};\r\n          padding: 1\r\n        }\r\n      ",
        null);
      themedCssProvider.ThemeWidget(_fileNameTitleLabel);

      // Picks the starting class from IsFileValid; after that, SetFileNameEntryValidity swaps the
      // classes.
      themedStyle.ThemeWidget(
        _fileNameEntry,
        _viewModel.IsFileValid ? "valid" : "invalid",
        false);
    }

    private void SetupBindings()
    {
      _fileNameTitleLabel
        .Localize(() => _fileNameTitleLabel.Text, "CommonTerms.FileName").DisposeWith(_disposables);

      _ = _selectFileNameButton.AttachObserver(_viewModel.SelectFolder).DisposeWith(_disposables);

      // Each registration maps one view-model property to a setter method in this view, and its
      // subscription is tracked for disposal.
      _ = _viewModel.AttachMethodUp(() => _viewModel.FileName, SetFileName).DisposeWith(_disposables);
      _ = _viewModel.AttachMethodUp(() => _viewModel.IsEnabled, EnableFileNameEntry).DisposeWith(_disposables);
      _ = _viewModel.AttachMethodUp(() => _viewModel.IsFileValid, SetFileNameEntryValidity).DisposeWith(_disposables);

      // Both insert and delete go to UpdateViewModel despite their handler names, so any edit
      // copies the whole buffer into FileName.
      _fileNameEntry.TextInserted += EnableFileNameEntry;
      _fileNameEntry.TextDeleted += DisableEnableFileNameEntry;

      // Registered last, so disposing the collection runs TeardownBindings and detaches the
      // entry's event handlers.
      Disposable.Create(TeardownBindings).DisposeWith(_disposables);
    }

    private void SetFileNameEntryValidity(bool isValid)
    {
      // The opposite class is removed before the new one is added, so only one border style
      // applies at a time.
      if (isValid)
      {
        _fileNameEntry.StyleContext.RemoveClass("invalid");
        _fileNameEntry.StyleContext.AddClass("valid");
      }
      else
      {
        _fileNameEntry.StyleContext.RemoveClass("valid");
        _fileNameEntry.StyleContext.AddClass("invalid");
      }
    }

    /// <summary>
    /// Overload used for IsEnabled changes; it only toggles whether the entry accepts input.
    /// </summary>
    private void EnableFileNameEntry(bool isChecked)
    {
      _fileNameEntry.Sensitive = isChecked;
    }

    private void EnableFileNameEntry(object sender, Gtk.TextInsertedArgs args)
    {
      UpdateViewModel();
    }

    private void DisableEnableFileNameEntry(object sender, Gtk.TextDeletedArgs args)
    {
      UpdateViewModel();
    }

    // Updates the file name in the ViewModel.
    private void UpdateViewModel()
    {
      // Skips the write when the view model already holds the buffer text, for example when
      // SetFileName has just set the buffer from the view model.
      if (_viewModel.FileName != _fileNameEntry.Buffer.Text)
      {
        _viewModel.FileName = _fileNameEntry.Buffer.Text;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _disposables?.Dispose();
      }

      base.Dispose(disposing);
    }

    private void SetFileName(string fileName)
    {
      // Same guard in the other direction: when FileName already matches the buffer, the text is
      // not rewritten and no edit events fire.
      if (_fileNameEntry.Buffer.Text != fileName)
      {
        _fileNameEntry.Buffer.Text = fileName;
      }
    }

    // Cleans up the event handlers upon disposal.
    private void TeardownBindings()
    {
      _fileNameEntry.TextDeleted -= DisableEnableFileNameEntry;
      _fileNameEntry.TextInserted -= EnableFileNameEntry;
    }
  }
}
