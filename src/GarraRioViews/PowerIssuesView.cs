/*
 * Shows a dialog with a single button that reports a probe power problem taken from a
 * PowerIssuesViewModel. The icon is fixed at construction from the current power state, while the
 * title and text are resource keys recomputed from PowerState through GetMessageTitle and
 * GetMessageLocalization. Clicking OK executes the view model's Acknowledge command and then
 * responds Ok, which hides the dialog through the base class. Disposal removes the click handler
 * before the base releases the bindings.
 */
using Gdk;
using Gtk;
using Velbebex.Helpers.Messaging;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Dialogs;
using System;
using System.Linq;
using System.Linq.Expressions;
using GarraRio.GTK.Dialogs;
using MessageType = Velbebex.Common.Types.Messaging.MessageType;


namespace GarraRioViews;

/// <summary>
/// Displays the power issues for the different connected probes.
/// </summary>
internal sealed class PowerIssuesView : OneButtonDialog
{

    #region Private Fields

    private readonly PowerIssuesViewModel ViewModel;

    private Label _textArea;

    private Image _image;

    #endregion

    #region Constructors

    public PowerIssuesView(PowerIssuesViewModel viewModel, Gtk.Window parent) : base(parent, null, "CommonTerms.OK")
    {
        

        ViewModel = viewModel;

        // Applies the same 300 by 100 request the base constructor already set.
        SetSizeRequest(DesiredWidth, DesiredHeight);

        InitialiseCallbacks();
        SetUpListeners();

        viewModel.Invalidate();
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
            Valign = Align.Center,
            Justify = Justification.Center,
            LineWrap = true,
            SingleLineMode = false,
            WidthRequest = DesiredWidth,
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

    protected override void FinalCall()
    {

    }

    #endregion

    #region Private Methods

    private void InitialiseCallbacks()
    {
        // The key is chosen once, here: an under-voltage state gives the information icon and
        // every other state the warning icon, and later PowerState changes do not change the icon.
        Disposables.Add(_image.Localize(
            ViewModel.PowerState == ProbePowerState.DeviceUnderVoltage
                ? MessageType.Information.ToImageResourceString()
                : MessageType.Warning.ToImageResourceString()));

        Disposables.Add(
            this.Localize(() => Title, ViewModel,
                new Expression<Func<object>>[] { () => ViewModel.PowerState },
                GetMessageTitle
            )
        );

        Disposables.Add(
            this.Localize(() => _textArea.Text, ViewModel,
                new Expression<Func<object>>[] { () => ViewModel.PowerState },
                GetMessageLocalization
            )
        );
    }

    private string GetMessageLocalization(object[] args)
    {
        // Exactly one value, the PowerState, is expected; any other count throws.
        if (args == null || args.Length != 1)
            throw new ArgumentException("Resource string not provided. ");

        if (args[0] is ProbePowerState)
        {
            var messageType = (ProbePowerState) args[0];

            // Only DeviceUnderVoltage gets the under-voltage text; every other power state gets
            // the over-current text.
            return messageType == ProbePowerState.DeviceUnderVoltage ? "Probes.ProbePowerStateDeviceUnderVoltage" : "Probes.ProbePowerStateProbeOverCurrent";
        }

        // A value that is not a ProbePowerState yields the empty resource key.
        return "CommonTerms.Empty";
    }


    private static string GetMessageTitle(object[] args)
    {
        if (args == null || args.Length != 1)
            throw new ArgumentException("Resource string not provided. ");

        if (args[0] is ProbePowerState)
        {
            var messageType = (ProbePowerState) args[0];

            // Matches the icon choice: under-voltage is titled as information and every other
            // state as a warning.
            return messageType == ProbePowerState.DeviceUnderVoltage ? MessageType.Information.ToResourceString() : MessageType.Warning.ToResourceString();
        }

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
        PowerIssueDismissed();
    }

    private void PowerIssueDismissed()
    {
        // The view model is told first, with a null parameter, and only then does the dialog
        // respond Ok.
        ViewModel.Acknowledge.Execute(null);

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
            // Detaches the click handler before the base disposes the button along with the other
            // Disposables.
            RemoveListeners();
        }

        base.Dispose(disposing);
    }

    #endregion

}
