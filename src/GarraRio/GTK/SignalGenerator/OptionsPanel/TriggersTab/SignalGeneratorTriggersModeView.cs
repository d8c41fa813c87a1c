/*
 * Builds a trigger-mode row: a label with a help button beside it, and under them an Off and On
 * button pair bound to the view model. All setup happens in one method before Invalidate is
 * called. Availability is bound to sensitivity rather than to visibility, so the control can stay
 * on screen while it cannot be used.
 */
using Gtk;
using System.Reactive.Disposables;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

public class SignalGeneratorTriggersModeView : Grid
{
    private const string SignalGeneratorTriggersModeRefId = "SigGen.TriggerModeLabel";
    private const string OffLabelRefId = "CommonTerms.Off";
    private const string OnLabelRefId = "CommonTerms.On";

    private readonly SignalGeneratorTriggersModeViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();

    public SignalGeneratorTriggersModeView(SignalGeneratorTriggersModeViewModel vm)
    {
        m_VM = vm;

        InitialiseUi();

        // Runs after the buttons and bindings exist, so current IsOff, IsOn and Available values
        // can reach them.
        m_VM.Invalidate();
    }

    private void InitialiseUi()
    {
        var label = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15
        };
        m_CompositeDisposable.Add(label.Localize(SignalGeneratorTriggersModeRefId)); // init with localisation

        var themeProvider = new ThemedCssProvider();

        m_CompositeDisposable.Add(themeProvider);
        themeProvider.ThemeWidget(label);

        // Takes the help text resource id and the icon resource id.
        var infoButton = new ContextHelpButton("SigGen.TriggerInfoButtonText", "IconsImages.General_InfoButton_alpha_40x40");
        m_CompositeDisposable.Add(infoButton);

        var labelBox = new HBox();
        labelBox.PackStart(label, false, false, 0);
        // The help button sits right after the label with 8 pixels of padding; neither widget
        // expands.
        labelBox.PackStart(infoButton, false, false, 8);

        // ColumnHomogeneous gives the Off and On buttons equal widths within the 128-pixel panel.
        var modeButtons = new GarraRioViews.ButtonPanel<SignalGeneratorTriggersModeViewModel>(m_VM)
        {
            Halign = Align.Start,
            HeightRequest = 22,
            WidthRequest = 128,
            ColumnHomogeneous = true,
            MarginTop = 2
        };

        m_CompositeDisposable.Add(modeButtons);

        // Each button pairs a command with the flag that marks it active: Off with IsOff and On
        // with IsOn. The two differing boolean arguments are swapped between them.
        modeButtons.CreateButton(m_VM.Off, vm => vm.IsOff, OffLabelRefId, -1, true, false, -1, -1, false, true).HeightRequest = 22;
        modeButtons.CreateButton(m_VM.On, vm => vm.IsOn, OnLabelRefId, -1, false, true, -1, -1, false, true).HeightRequest = 22;

        // Unlike the other trigger views, Available here sets Sensitive and not Visible.
        m_CompositeDisposable.Add(modeButtons.AttachPropertyUp(m_VM, () => Sensitive, () => m_VM.Available));

        // The label row and the button panel each span two columns, in rows 0 and 1.
        Attach(labelBox, 0, 0, 2, 1);
        Attach(modeButtons, 0, 1, 2, 1);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_CompositeDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
