/*
 * Shows a modal message dialog whose title, text and icon are driven by a MessageViewModel. The
 * base dialog builds the widgets through PopulateContent before this constructor's body runs. The
 * constructor then wires localized bindings for the title and text, an icon refresh on culture or
 * message-type changes, and a dismissal path. Dismissal can come from the OK button or from the
 * view model's MessageDismissed property, and both end in MessageDismissed, which drops that
 * subscription, marks the view model dismissed and responds Ok. Disposal sets a flag so late
 * notifications no longer touch the image.
 */
using Gdk;
using Gtk;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Velbebex.Helpers.Messaging;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using MessageType = Velbebex.Common.Types.Messaging.MessageType;

namespace GarraRio.GTK.Dialogs;

public class MessageView : OneButtonDialog
{
    #region Private Fields

    /// <summary>
    /// Null when the constructor received a view model of another type; in that case none of the
    /// bindings or listeners below are set up.
    /// </summary>
    private readonly MessageViewModel ViewModel;

    private Label _textArea;

    private Image _image;

    /// <summary>
    /// Set in Dispose so UpdateImage ignores notifications that arrive after disposal but before
    /// the base class disposes the subscriptions.
    /// </summary>
    private bool _isViewDisposed;

    /// <summary>
    /// Kept out of Disposables so MessageDismissed can dispose it on its own once the message is
    /// dismissed.
    /// </summary>
    private IDisposable modalMessageSubscription;

    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

    #endregion

    #region Constructors

    public MessageView(ViewModelBase vm, Gtk.Window parent) : base(parent, null, "CommonTerms.OK")
    {
        // Assigned after the base constructor has already built and shown the dialog, so it raises
        // the height clamp in OnSizeAllocated from the base value of 200 to 600 only for
        // allocations made from here on.
        MaxHeight = 600;

        if ((ViewModel = vm as MessageViewModel) == null)
            return;

        InitialiseCallbacks();
        SetUpListeners();

        vm.Invalidate();
    }

    #endregion

    #region Protected Methods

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

        // With the default DesiredWidth of 300 and the 40-pixel image this gives 260, which is
        // used for both the label and the slider that wraps it.
        var wr = DesiredWidth - _image.WidthRequest;

        _textArea = new Label
        {
            Hexpand = true,
            Halign = Align.Center,
            Vexpand = true,
            Valign = Align.Start,
            Justify = Justification.Center,
            LineWrap = true,
            LineWrapMode = Pango.WrapMode.WordChar,
            WidthRequest = wr,
        };

        var sl = new ThemedSlider(true)
        {
            MarginTop = 5,
            MarginBottom = 5,
            WidthRequest = wr,
            Hexpand = true,
            Vexpand = true,
            Fade = false
        };

        sl.Add(_textArea);
        container.PackStart(sl, true, true, 0);

        // a simulated second image
        var placeholder = new EventBox
        {
            WidthRequest = 64,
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

    #region Protected Methods

    protected override void FinalCall()
    {

    }
        #endregion

    #region Private Methods

    private void InitialiseCallbacks()
    {
        // Links the view model's MessageDismissed property to the MessageDismissed method, which
        // acts only when it receives true.
        modalMessageSubscription =
            ViewModel.AttachMethodUp(() => ViewModel.MessageDismissed, MessageDismissed);

        // The title of the message can be generated in different ways depending on the 
        // parameters of the message.
        Disposables.Add(
            this.Localize(() => Title, ViewModel,
                new Expression<Func<object>>[] { () => ViewModel.MessageType },
                GetMessageTitle
            )
        );


        // A message with text that can be localised and used in string-formatting
        // More that one default parameters with different resource strings can also be used

        Disposables.Add(
            this.Localize(() => _textArea.Text, ViewModel,
                new Expression<Func<object>>[] { () => ViewModel.MessageText, () => ViewModel.Arg1 },
                GetMessageLocalization
            )
        );

        // Culture changes, as culture names, and MessageType property-change notifications are
        // merged into one stream, so UpdateImage reloads the icon in either case; the string it
        // receives is not used.
        Disposables.Add(
            localizer.CultureChanged.Select(x => x.Name)
                .Merge(
                    ViewModel.WhenPropertyChanged
                        .Where(e => e.Equals(ExpressionExtensions.GetPropertyNameFromExpression(() => ViewModel.MessageType))))
                .Subscribe(UpdateImage)
        );
    }

    private string GetMessageLocalization(object[] resources)
    {
        // Expects MessageText and then Arg1; an empty array or one with more than two values
        // throws.
        if (resources == null || resources.Length == 0 || resources.Length > 2)
            throw new ArgumentException("Resource string not provided. ");

        // When the text key is present and there is no argument, the key is returned behind the
        // CommonTerms.Empty prefix instead of being formatted.
        if (resources[0] is string && resources[1] is null)
            return "{CommonTerms.Empty}" + resources[0]?.ToString();

        if (!(resources[0] is string) || (resources.Length == 2 && !(resources[1] is string)))
            throw new ArgumentException("Type of parameters are not strings. ");

        // ReSharper disable once AssignNullToNotNullAttribute
        var mask = localizer.GetObject(resources[0].ToString()).ToString();
        // Otherwise the localized text for the key is a format mask filled with Arg1; for example
        // a mask "Saved {0} files" with Arg1 "3" gives "{}Saved 3 files".
        return "{}" + string.Format(mask, resources[1]);
    }

    private static string GetMessageTitle(object[] resources)
    {
        // Only MessageType is bound, so the first value is the message type; any other value, or
        // none, gives the empty resource key.
        var title = resources.FirstOrDefault();
        if (title is MessageType type)
            return type.ToResourceString();

        return "CommonTerms.Empty";
    }

    /// <summary>
    /// Sets the widget inputs up.
    /// </summary>
    private void SetUpListeners()
    {
        Button.Clicked += ButtonClicked;
    }

    private void ButtonClicked(object o, EventArgs eventArgs)
    {
        // The button always passes true, so a click always goes through the full dismissal.
        MessageDismissed(true);
    }

    private void MessageDismissed(bool response)
    {
        if (!response)
            return;

        // The subscription is released before the view model flag is set, so setting
        // MessageDismissed below cannot call back into this method through it.
        modalMessageSubscription.Dispose();
        modalMessageSubscription = null;

        // This initiate information sent to the View Model that the message has been dismissed.
        ViewModel.MessageDismissed = true;

        // Finally we also need to dismiss this message as well.
        Respond(ResponseType.Ok);
    }

    /// <summary>
    /// Removes all input listeners from the Dialog.
    /// </summary>
    private void RemoveListeners()
    {
        Button.Clicked -= ButtonClicked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _isViewDisposed = true;

            modalMessageSubscription?.Dispose();
            RemoveListeners();
        }

        base.Dispose(disposing);
    }

    private void UpdateImage(string s)
    {
        if (_isViewDisposed)
            return;

        // The icon comes from the resource named for the current message type; if that resource is
        // not byte data, the previous image stays.
        var messageImage = ViewModel.MessageType.ToImageResourceString();
        if (localizer.GetObject(messageImage) is byte[] imageData)
        {
            // Decoded at 40 by 40, matching the size requested for the image widget in
            // PopulateContent.
            _image.Pixbuf = new Pixbuf(imageData, 40, 40);
        }
    }

    #endregion

}
