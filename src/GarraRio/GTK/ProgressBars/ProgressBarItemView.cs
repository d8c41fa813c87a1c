/*
 * Shows one progress item by copying three view-model properties onto the inherited titled
 * progress bar. The name becomes the title resource id, the target becomes the maximum, and the
 * progress becomes the current value. The subscriptions made in the constructor stay live until
 * Dispose.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ProgressBars;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;

namespace GarraRio.GTK.ProgressBars;

public class ProgressBarItemView : ProgressBarWithTitle
{
    private readonly ProgressBarItemViewModel _vm;
    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    public ProgressBarItemView(ProgressBarItemViewModel vm)
    {
        _vm = vm;
        SetupComponent();
        SetupProperties();
        // Called only after SetupProperties has attached the handlers, so any change notifications
        // it raises reach them.
        _vm.Invalidate();
    }

    private void SetupComponent()
    {
        Halign = Align.Fill;
        Hexpand = true;
        HeightRequest = 22;
        ShowAll();
    }
    private void SetupProperties()
    {
        _disposables.Add(_vm.AttachMethodUp(x => x.Name, OnNameChaned));
        _disposables.Add(_vm.AttachMethodUp(x => x.Target, OnTargetChanged));
        _disposables.Add(_vm.AttachMethodUp(x => x.Progress, OnProgressChanged));
    }

    protected override void Dispose(bool disposing)
    {
        // The subscriptions are released only on explicit disposal, not on the finalizer path.
        if(disposing)
            _disposables.Dispose();
        base.Dispose(disposing);
    }

    private void OnNameChaned(string v)=> TitleResourceId = v;
    private void OnTargetChanged(int v) => Maximum = v;
    private void OnProgressChanged(int v) => Progress = v;
    
}
