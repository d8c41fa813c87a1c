/*
 * Shows a single full-width button, localized with the "DigitalPorts.DeleteGroup" key, that runs
 * the group's DeleteCommand; the button and its bindings are disposed with the view.
 */
using System.Reactive.Disposables;

using Gtk;

using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.DigitalChannels.Groups;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;

namespace GarraRioViews;

internal sealed class DigitalGroupDeleteView : Grid
{
    public DigitalGroupDeleteView(DigitalGroupDeleteViewModel viewModel)
    {
        // Created first because buildLayout and setupBindings both add to it.
        bindings = [];
        digitalGroupDeleteViewModel = viewModel;

        buildLayout();
        setupBindings();
    }

    private void buildLayout()
    {
        ColumnHomogeneous = true;
        Halign = Align.Fill;
        Hexpand = true;

        deleteButton = new FixedButton(false, true) { HeightRequest = 22, Valign = Align.Center, Halign = Align.Fill, Hexpand = true };
        bindings.Add(deleteButton);

        Attach(deleteButton, 0, 0, 1, 1);
    }

    private void setupBindings()
    {
        // Ties the button to DeleteCommand through AttachObserver; the returned disposable
        // detaches it on Dispose.
        bindings.Add(deleteButton.AttachObserver(digitalGroupDeleteViewModel.DeleteCommand));
        bindings.Add(deleteButton.Localize("DigitalPorts.DeleteGroup"));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            bindings.Dispose();
        }

        base.Dispose(disposing);
    }

    private Button deleteButton;
    private readonly DigitalGroupDeleteViewModel digitalGroupDeleteViewModel;
    private readonly CompositeDisposable bindings;
}
