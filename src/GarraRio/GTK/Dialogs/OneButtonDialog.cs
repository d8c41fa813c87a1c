/*
 * Provides the shell for dialogs with a single button: a content area that expands to fill the
 * space, above a fixed-size, centered button, all themed through a CSS provider. The constructor
 * builds this shell and calls the abstract PopulateContent for the derived layout before any
 * derived constructor body runs, then shows the dialog at its requested size. OnResponse hides the
 * dialog and runs FinalCall once. Disposal releases everything collected in Disposables, including
 * the subscriptions added by derived classes.
 */
using System;

using Gdk;

using Gtk;

using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Dialogs;

/// <summary>
/// This is a base class for all dialogs requiring a single ok button.
/// </summary>
public abstract class OneButtonDialog : DialogView
{
    #region Protected Fields

    /// <summary>
    /// Owns the CSS provider, the button, its label and command bindings, and any subscriptions
    /// added by derived classes; all are released together in Dispose.
    /// </summary>
    protected readonly CompositeDisposable Disposables = new CompositeDisposable();

    protected int DesiredWidth = 300;

    protected int DesiredHeight = 100;

    protected int MaxHeight = 200;

    protected FixedButton Button;

    protected EventBox Content;

    protected ThemedCssProvider CssProvider;

    protected bool IsClosed;

    #endregion


    #region Private Fields

    private readonly ICommand _command;

    private readonly string _labelId;

    #endregion

    #region Constructors

    protected OneButtonDialog(Gtk.Window owner, ICommand command, string labelId)
    {
        TransientFor = owner;
        _command = command;
        _labelId = labelId;

        Initialize();
    }

    #endregion

    #region Private Methods

    void Initialize()
    {
        CssProvider = new();
        Disposables.Add(CssProvider);

        Resizable = true;
        var vbox = new VBox();
        Content = new EventBox
        {
            Vexpand = true,
            Valign = Align.Fill,
            Hexpand = true,
            Halign = Align.Fill
        };

        vbox.PackStart(Content, true, true, 0);

        Button = new FixedButton(true, true)
        {
            WidthRequest = 80,
            Hexpand = false,
            Halign = Align.Center,
            HeightRequest = 40,
            Vexpand = false,
            Valign = Align.Center,
            Margin = 10,
        };
        Disposables.Add(Button);

        // A null label id leaves the button text unset; a null command leaves the button without a
        // command binding.
        if (_labelId != null)
            Disposables.Add(Button.Localize(_labelId));

        if (_command != null)
            Disposables.Add(Button.AttachObserver(_command));

        vbox.PackStart(Button, false, false, 0);

        // Runs from the base constructor, so fields that derived classes assign in their own
        // constructors are still unset here; implementations should only create widgets and use
        // base members.
        PopulateContent();

        ContentArea.Add(vbox);

        CssProvider.ThemeWidget(this);

        ShowAll();

        Vexpand = false;
        SetSizeRequest(DesiredWidth, DesiredHeight);
        SetPosition(WindowPosition.Center);
    }

    // Size cannot exceed largest
    protected override void OnSizeAllocated(Rectangle allocation)
    {
        // For example, an allocation 750 high with MaxHeight 200 is passed on as 200; the width is
        // left as given.
        allocation.Height = Math.Min(allocation.Height, MaxHeight);
        base.OnSizeAllocated(allocation);
    }

    protected abstract void PopulateContent();

    protected override void OnResponse(ResponseType responseId)
    {
        // Respond may arrive more than once, for example from the button and from an automatic
        // close, so hiding and FinalCall run only the first time; the base handler still runs
        // every time.
        if (!IsClosed)
        {
            Hide();
            IsClosed = true;
            FinalCall();
        }
        base.OnResponse(responseId);
    }

    protected abstract void FinalCall();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposables.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
}
