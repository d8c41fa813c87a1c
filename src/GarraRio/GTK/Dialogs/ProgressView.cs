/*
 * Shows a cancelable progress dialog with a message label above a progress bar, both bound to a
 * ProgressViewModel whose CancelCommand is handed to the base dialog. After the base builds the
 * layout, the constructor binds the title, message and progress and closes the dialog
 * automatically once the view model reports HasFinished. If the view model is already finished or
 * disposed, the dialog closes at once and no bindings are made.
 */
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Dialogs;

public class ProgressView : CancelableDialog
{
    #region Private Fields

    private readonly ProgressViewModel ViewModel;

    private Label _textArea;

    private VelbebexProgressBar _progressbar;

    #endregion

    #region Constructors

    public ProgressView(ProgressViewModel vm, Window owner) : base(owner, vm.CancelCommand)
    {
        ViewModel = vm;
        InitialiseCallbacks();
        ViewModel.Invalidate();
    }

    #endregion

    protected override void PopulateContent()
    {
        VBox container = new VBox()
        {
            Hexpand = true,
            Halign = Align.Fill,
        };

        _textArea = new Label
        {
            Hexpand = true,
            Halign = Align.Center,
            Vexpand = true,
            Valign = Align.Center,
            Margin = 10,
        };


        container.PackStart(_textArea, true, true, 0);


        _progressbar = new VelbebexProgressBar()
        {
            Hexpand = true,
            Halign = Align.Fill,
            Vexpand = false,
            Valign = Align.Center,
            MarginLeft = 15,
            MarginTop = 0,
            MarginRight = 15,
            MarginBottom = 10,
        };
        container.PackStart(_progressbar, true, true, 0);
        Content.Add(container);

        CssProvider.ThemeWidget(_textArea);
    }



    private void InitialiseCallbacks()
    {
        if (ViewModel.IsDisposed || ViewModel.HasFinished)
        {
            AutomaticClose(true);
            return;
        }

        // AutomaticClose receives HasFinished values and acts only on true.
        Disposables.Add(
        ViewModel.AttachMethodUp(() => ViewModel.HasFinished, AutomaticClose));

        Disposables.Add(
            this.Localize(() => Title, ViewModel.Title));

        Disposables.Add(
            _textArea.Localize(ViewModel.Message, false)
        );

        Disposables.Add(
        _progressbar.AttachPropertyUp(ViewModel, () => _progressbar.Fraction,
            () => ViewModel.Current));


    }
    private void AutomaticClose(bool autoclose)
    {
        // IsClosed stops a finish notification that arrives after the dialog has already responded
        // from sending a second response.
        if (!autoclose || IsClosed)
            return;

        Respond(ResponseType.Ok);
        OnClose();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
#pragma warning disable CA1816
            // The progress bar is disposed here explicitly because it is not among the
            // Disposables.
            _progressbar.Dispose();
#pragma warning restore CA1816
        }

        base.Dispose(disposing);
    }
}
