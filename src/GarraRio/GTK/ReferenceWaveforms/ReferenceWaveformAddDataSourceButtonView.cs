/*
 * Renders one button labelled with the view model's Name whose clicks are routed to the
 * CreateReferenceWaveform observer. The constructor sets the label and theme, attaches the
 * observer, then calls Invalidate on the view model. The CSS provider is kept in a composite
 * disposable released on Dispose(true).
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using System.Reactive.Disposables;
using Velbebex.ViewModels.ReferenceWaveforms;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.ReferenceWaveforms;

public class ReferenceWaveformAddDataSourceButtonView: Button
{
  private readonly ReferenceWaveformAddDataSourceButtonViewModel _viewModel;
  private readonly CompositeDisposable _disposables;
  private readonly ThemedCssProvider _cssProvider;

  public ReferenceWaveformAddDataSourceButtonView(ReferenceWaveformAddDataSourceButtonViewModel viewModel)
  {
    _viewModel = viewModel;
    _disposables = new CompositeDisposable();
    _cssProvider = new ThemedCssProvider();
    Initialize();
    AttachToWidgets();
    _viewModel.Invalidate();
  }

  private void Initialize()
  {
    InitializeProperties();
    InitializeCss();
  }
  private void InitializeProperties()
  {
    // The label is read once here; no binding updates it if Name changes later.
    Label = _viewModel.Name;
  }

  private void AttachToWidgets()
  {
    this.AttachObserver(_viewModel.CreateReferenceWaveform);
  }

  private void InitializeCss()
  {
    _disposables.Add(_cssProvider);
    _cssProvider.ThemeWidgetTree(this);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _disposables.Dispose();
    }
    base.Dispose(disposing);
  }
}
