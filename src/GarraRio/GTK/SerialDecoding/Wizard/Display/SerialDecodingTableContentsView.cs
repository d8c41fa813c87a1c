/*
 * Builds a radio group of two buttons that choose between all buffers and the current buffer,
 * optionally headed by a localized label. Each button is created from the panel with a view-model
 * command and a boolean property that marks it as active. The panel, the buttons, the label, its
 * localisation link and its theme provider are all released through one CompositeDisposable. When
 * the label is left out, the group moves up to row 0 and loses its top margin.
 */
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

namespace GarraRio.GTK.SerialDecoding.Wizard.Display;

public class SerialDecodingTableContentsView : Grid
{
  private readonly SerialDecodingTableContentsViewModel _viewModel;
  private readonly CompositeDisposable                  _disposable = new CompositeDisposable();

  /// <summary>
  /// showLabel decides whether a heading label takes row 0; the display view passes true.
  /// </summary>
  public SerialDecodingTableContentsView(SerialDecodingTableContentsViewModel viewModel, bool showLabel)
  {
    _viewModel = viewModel;
    BuildView(showLabel);
  }
  
  private void BuildView(bool showLabel)
  {
    // NoShowAll together with Visible true makes the label show on its own, without depending on a
    // ShowAll call from a parent.
    if (showLabel)
    {
      // This is disposed as added to the CompositeDisposable
#pragma warning disable CA2000
      var tableContentsLabel = new Label
                               {
                                 Xalign    = 0,
                                 NoShowAll = true,
                                 Visible   = true
                               };
#pragma warning restore CA2000
      _disposable.Add(tableContentsLabel);
      _disposable.Add(tableContentsLabel.Localize("SerialDecoding.TableContents"));

      // Unlike the provider in the format panel, this theme provider stays alive in _disposable
      // until the view is disposed.
      SetTheme(tableContentsLabel);

      Attach(tableContentsLabel, 0, 0, 1, 1);
    }

    // The panel is bound to the same view model whose commands and flags the buttons below use.
    var radioButtonGroup = new ButtonPanel<SerialDecodingTableContentsViewModel>(_viewModel)
                           {
                             HeightRequest = 22,
                             MarginTop     = showLabel ? 5 : 0
                           };

    _disposable.Add(radioButtonGroup);


    // This is disposed as added to the CompositeDisposable
#pragma warning disable CA2000
    var allButtonsButton = radioButtonGroup.CreateButton(_viewModel.AllBuffersSelectionCommand,
                                                         vm => vm.ShowAllBuffers,
                                                         "SerialDecoding.AllBuffers",
                                                         0,
                                                         true,
                                                         false,
                                                         -1,
                                                         -1,
                                                         false,
                                                         true);
#pragma warning restore CA2000
    _disposable.Add(allButtonsButton);

    // This is disposed as added to the CompositeDisposable
#pragma warning disable CA2000
    var currentButtonButton = radioButtonGroup.CreateButton(_viewModel.CurrentBufferSelectionCommand,
                                                            vm => vm.ShowCurrentBuffer,
                                                            "SerialDecoding.CurrentBuffer",
                                                            1,
                                                            false,
                                                            true,
                                                            -1,
                                                            -1,
                                                            false,
                                                            true);
#pragma warning restore CA2000
    _disposable.Add(currentButtonButton);

    // Row 1 when the label occupies row 0; otherwise row 0.
    var borderedRadioButtonGroupRow = showLabel ? 1 : 0;
    Attach(radioButtonGroup, 0, borderedRadioButtonGroupRow, 1, 1);
  }

  private void SetTheme(Widget widget)
  {
    // Each call creates a new provider and adds it to _disposable, so it is released with the
    // view.
    var themeProvider = new ThemedCssProvider();
    themeProvider.ThemeWidget(widget);
    _disposable.Add(themeProvider);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _disposable.Dispose();
    }

    base.Dispose(disposing);
  }
}
