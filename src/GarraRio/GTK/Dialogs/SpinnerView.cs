/*
 * Shows a cancelable busy dialog with an animated spinner, a message and an empty box on the
 * right, bound to a SpinnerViewModel whose CancelCommand is handed to the base dialog. Once the
 * base has built the layout, the constructor binds the title, message and spinner animation. It
 * closes the dialog when HasFinished becomes true, or immediately if the view model is already
 * finished or disposed.
 */
using System.IO;
using System.Linq.Expressions;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Dialogs;

public class SpinnerView : CancelableDialog
{
    #region Private Fields

    private readonly SpinnerViewModel ViewModel;

    private Label _textArea;

    private Image _image;

    #endregion

    #region Constructors

    public SpinnerView(SpinnerViewModel vm, Gtk.Window parent) : base(parent, vm.CancelCommand)
    {
        ViewModel = vm;

        if (ViewModel == null)
            return;

        InitialiseCallbacks();
        ViewModel.Invalidate();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Populates the content of the dialog, descendants only have to populate content on top of the default UI.
    /// </summary>
    protected override void PopulateContent()
    {
        #region Container

        var container = new HBox();

        _image = new Image
        {
            WidthRequest = 40,
            HeightRequest = 40,
            Margin = 15,
        };

        container.PackStart(_image, false, false, 0);


        _textArea = new Label
        {
            Hexpand = true,
            Halign = Align.Center,
            Vexpand = true,
            Valign = Align.Center
        };
        container.PackStart(_textArea, true, true, 0);

        // a simulated second image
        var placeholder = new EventBox
        {
            WidthRequest = 70,
            Hexpand = false,
            HeightRequest = 70,
            Vexpand = false
        };
        container.PackStart(placeholder, false, false, 0);

        #endregion

        Content.Add(container);

        CssProvider.ThemeWidget(_textArea);
    }

    #endregion

    #region Private Methods

    private void InitialiseCallbacks()
    {
        // An already finished or disposed view model closes the dialog straight away and skips
        // every binding below.
        if (ViewModel.IsDisposed || ViewModel.HasFinished)
        {
            AutomaticClose(true);
            return;
        }

        Disposables.Add(
        ViewModel.AttachMethodUp(() => ViewModel.HasFinished, AutomaticClose));

        Disposables.Add(
            this.Localize(() => Title, ViewModel.Title));

        Disposables.Add(
            _textArea.Localize(ViewModel.Message, false)
        );

        // The animation is taken from the CommonTerms.Spinner resource; the converter turns byte
        // data into a PixbufAnimation read from a memory stream and maps anything else to null,
        // which leaves the image without an animation.
        Disposables.Add(
        _image.Localize(() => _image.Animation,
            value =>
            {
                if (value is byte[] imageData)
                {
                    using (var ms = new MemoryStream(imageData))
                    {
                        return new PixbufAnimation(ms);
                    }
                }
                else
                {
                    return null;
                }
            }, "CommonTerms.Spinner"));
    }

    private void AutomaticClose(bool autoclose)
    {
        // Does nothing for false or after the dialog has already closed, so only the first true
        // produces a response, with OnClose following the Ok response.
        if (!autoclose || IsClosed)
            return;

        Respond(ResponseType.Ok);
        OnClose();
    }

    #endregion

}
