/*
 * Lays out one channel as a single row of four columns. The first is a fixed 55-pixel cell with
 * the coloured channel name and an optional validation marker; then come a preset auto-complete
 * box, a stretching notes entry and a status multi-state row. Name, notes and colour changes on
 * the view model are pushed into the widgets, and edits to the notes entry are written back.
 * Equality checks on both sides stop the two directions from echoing each other. A colour change
 * rebuilds the CSS on the main thread, and all widgets, providers, bindings and signal handlers
 * are released through one disposer.
 */
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Grid = Gtk.Grid;
using PosType = Gtk.PositionType;
using Align = Gtk.Align;
using Label = Gtk.Label;
using Color = Velbebex.Common.Types.Drawing.Color;
using Unit = System.Reactive.Unit;

namespace GarraRio.GTK.ChannelOptions
{
  /// <summary>
  ///   Lower channel options drawer item for configuring individual channels.
  /// </summary>
  // ReSharper disable once UnusedType.Global
  public class ChannelLabelInformationView : HBox
  {
    #region Constructors

    /// <summary>
    /// requiresValidation decides both whether the marker text is set and how much of the first
    /// column is held back for it.
    /// </summary>
    public ChannelLabelInformationView(ChannelLabelInformationViewModel viewModel, bool requiresValidation)
    {
      // Resolved before setup because OnViewModelChannelColorChanged needs it to reach the main
      // thread.
      _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
      _visualDisposer = new CompositeDisposable();

      _viewModel = viewModel;
      _requiresValidation = requiresValidation;
      // Ten pixels are reserved for the marker only when it will be shown; without it the name
      // gets the whole cell.
      _asteriskMargin = _requiresValidation ? 10 : 0;

      SetupComponents();
      SetupBindings();
      // Runs after SetupComponents because it styles _channelNameTextBox, _notesField and
      // _requiresValidationLabel, which must already exist.
      GenerateAndApplyCSS();
    }

    #endregion Constructors

    #region Members

    /// <summary>
    /// Shared by all instances and resolved once, when the type is first used.
    /// </summary>
    private static readonly Localizer _localization = VelbebexIoC.Default
      .Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

    private readonly ISynchronizer _synchronizer;
    private readonly CompositeDisposable _visualDisposer;

    private readonly ChannelLabelInformationViewModel _viewModel;
    private readonly bool _requiresValidation;
    private readonly int _asteriskMargin;

    private FixedSizedTextBox _channelNameTextBox;
    private Label _requiresValidationLabel;
    private PlaceholderEntry _notesField;
    /// <summary>
    /// Created on the first CSS pass and reused after that, so a colour change reloads the rules
    /// instead of adding another provider.
    /// </summary>
    private ThemeCssProvider _cssProvider;

    #endregion Members

    #region Methods

    private void SetupComponents()
    {
      // The columns should have a fixed sizes
      // for the possibility to add any other items to them later

      HeightRequest = 27;

      var rootGrid = new Grid();

      var col1Grid = new Grid
        {
          Halign = Align.Fill,
          Valign = Align.Center,
          WidthRequest = 55
        };

      // The name's maximum width is the cell width minus 5 pixels minus the marker margin: 55 − 5
      // − 10 = 40 with a marker, and 55 − 5 − 0 = 50 without.
      _channelNameTextBox = new FixedSizedTextBox
        {
          ContentText = _viewModel.Name,
          CropText = true,
          Ellipsize = EllipsizeMode.Middle,
          HeightRequest = 22,
          MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
          MaxWidth = col1Grid.WidthRequest - 5 - _asteriskMargin,
          Valign = Align.Center,
          Halign = Align.Start
        };
      _visualDisposer.Add(_channelNameTextBox);

      // The label starts empty; marker text is filled in below only when validation is required.
      _requiresValidationLabel = new Label
        {
          HeightRequest = 22,
          WidthRequest = _asteriskMargin,
          LabelProp = string.Empty,
          Valign = Align.Center,
          Halign = Align.Start
        };
      _visualDisposer.Add(_requiresValidationLabel);

      col1Grid.Attach(_channelNameTextBox, 0, 0, 1, 1);
      col1Grid.Attach(_requiresValidationLabel, 1, 0, 1, 1);

      if (_requiresValidation)
      {
        var asterisk = _localization.GetString("LoadAndSave.ValidationMarker");
        _requiresValidationLabel.LabelProp = asterisk;
      }

      var col2AutoComplete = new ChannelPresetListBox(_viewModel.ChannelLabelAutoCompleteListBoxVm)
        {
          Halign = Align.Start,
          Valign = Align.Center,
          HeightRequest = 22,
          WidthRequest = 277,
          Hexpand = false,
          Vexpand = false
        };
      _visualDisposer.Add(col2AutoComplete);

      // The entry starts with the current notes; later changes in either direction go through the
      // handlers wired in SetupBindings.
      _notesField = new PlaceholderEntry
        {
          HeightRequest = 22,
          Hexpand = true,
          LocalizePlaceholderText = true,
          PlaceholderText = "ChannelLabels.AutomotiveDetailsChannel_Enter_Channel_Notes",
          Text = _viewModel.Notes,
          Valign = Align.Center,
          MarginLeft = 10,
          MarginRight = 10
        };
      _visualDisposer.Add(_notesField);

      var col4StateListRow = new MultiStateListRow<ChannelLabelInformationViewModel>(
        _viewModel,
        vm => vm.CurrentStatus,
        vm => vm.StatusChoices,
        "ChannelLabels.ChannelStatus.{0}")
        {
          Halign = Align.End,
          Valign = Align.Center,
          RowHeight = 22,
          WidthRequest = 192,
          Hexpand = false,
          Vexpand = false
        };
      _visualDisposer.Add(col4StateListRow);

      rootGrid.Attach(col1Grid, 0, 0, 1, 1);
      rootGrid.Attach(col2AutoComplete, 1, 0, 1, 1);
      rootGrid.Attach(_notesField, 2, 0, 1, 1);
      rootGrid.Attach(col4StateListRow, 3, 0, 1, 1);

      PackStart(rootGrid, true, true, 0);
    }

    private void SetupBindings()
    {
      // Name changes reach the textbox through OnViewModelNameChanged, which skips assignments
      // that would change nothing.
      _visualDisposer.Add(
        _viewModel.AttachMethodUp(
          () => _viewModel.Name,
          OnViewModelNameChanged)
      );

      // Both insertions and deletions count as edits, so every change to the entry text is copied
      // to the view model; removing each handler is queued in the disposer.
      _notesField.TextInserted += OnUiTextEntryFieldChanged;
      _visualDisposer.Add(
        Disposable.Create(() => _notesField.TextInserted -= OnUiTextEntryFieldChanged)
      );

      _notesField.TextDeleted += OnUiTextEntryFieldChanged;
      _visualDisposer.Add(
        Disposable.Create(() => _notesField.TextDeleted -= OnUiTextEntryFieldChanged)
      );

      _visualDisposer.Add(
        _viewModel.AttachMethodUp(
          () => _viewModel.Notes,
          OnViewModelTextEntryFieldChanged)
      );

      // A colour change needs fresh CSS because the colour is written into the template text
      // itself.
      _visualDisposer.Add(
        _viewModel.AttachMethodUp(
          () => _viewModel.ChannelColor,
          OnViewModelChannelColorChanged)
      );
    }

    private void GenerateAndApplyCSS()
    {
      // The channel colour is joined in as a literal when the string is built, so the template has
      // to be rebuilt whenever the colour changes; the double-brace placeholders go to the
      // VariableSubstitutionEngine.
      var cssTemplate = @"
        .asterisk{
          font-size: {{$mediumFont}};
        }

        .channel_name {
          color: " + ColorExtensions.ToCssString(_viewModel.ChannelColor) + @";
          }

        .channel_notes {
          border-color: {{ButtonNormalBorderColor}};
          border-style: solid;
          border-width: 1px;
          font-size: {{$mediumFont}};
          padding: 2px;
        }

        .channel_preset {
          font-size: {{$mediumFont}};
        }
";

      // The first call creates and registers the provider; later calls replace its CSS in place.
      if (_cssProvider is null)
      {
        _cssProvider = new ThemeCssProvider(cssTemplate, new VariableSubstitutionEngine());
        _visualDisposer.Add(_cssProvider);
      }
      else
      {
        _cssProvider.LoadCss(cssTemplate);
      }

      // The style classes are applied again on every pass, including after a reload.
      _cssProvider.ThemeWidget(_channelNameTextBox, ["channel_name"]);
      _cssProvider.ThemeWidget(_notesField, ["channel_notes"]);

      _cssProvider.ThemeWidget(_requiresValidationLabel, ["asterisk"]);
    }

    private void OnUiTextEntryFieldChanged(object o, GLib.SignalArgs args)
    {
      UpdateTextEntryValue();
    }

    private void UpdateTextEntryValue()
    {
    // Note: It is possible to have no notes for a channel
      if (_viewModel.Notes != _notesField.Text)
      {
        // Writes only when the texts differ; if the view model reports the change back,
        // OnViewModelTextEntryFieldChanged finds equal text and leaves the entry alone.
        _viewModel.Notes = _notesField.Text;
      }
    }

    private void OnViewModelNameChanged(string name)
    {
      if (_channelNameTextBox.ContentText != name)
        _channelNameTextBox.ContentText = name;
    }

    private void OnViewModelTextEntryFieldChanged(string text)
    {
      // Assigning Text fires the entry's delete and insert signals, which call
      // UpdateTextEntryValue; skipping equal text avoids that round trip.
      if (_notesField.Text != text)
        _notesField.Text = text;
    }

    private void OnViewModelChannelColorChanged(Color channelColor)
    {
      // The colour notification is not assumed to arrive on the GTK thread, so the CSS rebuild is
      // sent to the main thread.
      _synchronizer.InvokeOnMainThread(GenerateAndApplyCSS);
    }

    #endregion Methods

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
      // Only a disposing call releases the disposer; the base dispose runs in both cases.
      if (disposing) _visualDisposer.Dispose();
      base.Dispose(disposing);
    }

    #endregion IDisposable
  }
}
