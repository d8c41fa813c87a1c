/*
 * Builds a channel deskew option: a title with a help button, an Off/On pair bound to the view
 * model's IsOff and IsOn, and a calculator entry for CurrentValue within Range. The calculator
 * entry is wrapped by a minus/plus group wired to DownCmd and UpCmd. Releasing the left mouse
 * button anywhere on the body event box opens the calculator popup. The title is localized inside
 * ApplyTheme, which BuildInterface calls last. Widgets, the provider, the binding and the removal
 * of the event handler are all collected so that Dispose undoes them together.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions;
public class ChannelDeskewOptionView : Grid
{
    readonly ChannelDeskewOptionViewModel _vm;
    readonly CompositeDisposable _disposables = new();

    Label _titleLbl;
    ButtonPanel<ChannelDeskewOptionViewModel> _buttonPanel;
    EventBox _bodyEventBox;
    CalculatorEntry<ChannelDeskewOptionViewModel> _calauculatorEntry;
    ContextHelpButton _contextHelpButton;

    public ChannelDeskewOptionView(ChannelDeskewOptionViewModel vm)
    {
        _vm = vm;
        BuildInterface();
    }

    void BuildInterface()
    {
        var labelAndButtonContainer = new Grid()
        {
            Halign = Align.Fill
        };
        _disposables.Add(labelAndButtonContainer);

        // "DeskewTitle" is only the initial text; ApplyTheme later localizes the label with
        // Channel.ChannelDeskewTitle.
        _titleLbl = new(
            "DeskewTitle"
        )
        {
            Halign = Align.Start,
            Valign = Align.End,
            HeightRequest = 15
        };
        _disposables.Add(_titleLbl);

        // The tooltip id and the help link are read from the view model once, at construction.
        _contextHelpButton = new(
            _vm.DeskewToolTipId,
            "IconsImages.General_InfoButton_alpha_40x40",
            _vm.HelpHyperlink
        )
        {
            Valign = Align.Start
        };
        _disposables.Add(_contextHelpButton);

        // Assemble them in a HBox to set spacing
        var titleBox = new Box(Orientation.Horizontal, 0);
        titleBox.PackStart(_titleLbl, false, false, 0);
        // The 10-pixel padding separates the help button from the title.
        titleBox.PackStart(_contextHelpButton, false, false, 10);
        labelAndButtonContainer.Attach(titleBox, 0, 0, 1, 1);

        _buttonPanel = new(_vm)
        {
            ColumnHomogeneous = true,
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Start,
            HeightRequest = 22,
            MarginTop = 5
        };
        _disposables.Add(_buttonPanel);

        var offButton = _buttonPanel.CreateButton(_vm.OffCmd, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
        offButton.HeightRequest = 22;
        _disposables.Add(offButton);

        var onButton = _buttonPanel.CreateButton(_vm.OnCmd, vm => vm.IsOn, "CommonTerms.On", -1, false, true, -1, -1, false, true);
        onButton.HeightRequest = 22;
        _disposables.Add(onButton);

        labelAndButtonContainer.Attach(_buttonPanel, 0, 1, 1, 1);

        _bodyEventBox = new()
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true
        };
        // The handler is subscribed as a named method so that the unsubscribe registered below can
        // remove the same delegate.
        _bodyEventBox.ButtonReleaseEvent += emtSpaceControl_ButtonReleaseEvent;
        _calauculatorEntry = new(_vm,
          vm => vm.CurrentValue,
          vm => vm.Range,
          PositionType.Bottom,
          3,
          false,
          null,
          default
        );
        _bodyEventBox.Add(_calauculatorEntry);
        _disposables.Add(
            _calauculatorEntry
        );
        // Disposing the view detaches the release handler from _bodyEventBox, which is not itself
        // added to _disposables.
        _disposables.Add(Disposable.Create(() => _bodyEventBox.ButtonReleaseEvent -= emtSpaceControl_ButtonReleaseEvent));

        var emtSpaceControl = new PlusMinusGroup(_bodyEventBox, _vm.DownCmd, _vm.UpCmd, 20, 11, false, true)
        {
            HeightRequest = 22,
            Halign = Align.Fill,
            Hexpand = true,
            MarginTop = 5
        };
        _disposables.Add(emtSpaceControl);

        // Root UI control
        Attach(labelAndButtonContainer, 0, 0, 1, 1);
        // The plus/minus group contains the event box and the calculator entry, and it goes in row
        // 2, below the header container in row 0.
        Attach(emtSpaceControl, 0, 2, 1, 1);

        ApplyTheme();
    }

    void ApplyTheme()
    {
        var themedCssProvider = new ThemedCssProvider();
        _disposables.Add(themedCssProvider);

        themedCssProvider.ThemeWidget(
            _titleLbl,
            "velbebex_medium_font_size"
        );
        _disposables.Add(_titleLbl.Localize("Channel.ChannelDeskewTitle"));
    }

    void emtSpaceControl_ButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
    {
        // Any other mouse button, such as right or middle, is ignored.
        if (args.Event.Button != 1) return; // left button
        _calauculatorEntry.ShowPopup(); // show popup calculator
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) _disposables.Dispose();
        base.Dispose(disposing);
    }
}
