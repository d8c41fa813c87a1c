/*
 * Builds a grid with a label above an external trigger threshold entry that sits between minus and
 * plus buttons, driven by one view model. It follows the same build, bind and Invalidate order as
 * the cycles-per-trigger view. Here, however, visibility and button sensitivity come from two
 * separate flags: Available sets whether the grid is shown, and IsAdjustable sets whether the
 * minus and plus buttons can be used. A primary click on the row opens the entry's popup.
 * Everything created is freed through one CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

public class SignalGeneratorExtTriggerThresholdView : Grid
{
    private const string ExtTriggerThresholdRefId = "SigGen.ExtTriggerThresholdLabel";

    private readonly SignalGeneratorExtTriggerThresholdViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();

    private PlusMinusGroup m_PlusMinusGroup;
    private CalculatorEntry<SignalGeneratorExtTriggerThresholdViewModel> m_ExtTriggerThresholdEntry;
    private Label m_Label;
    private EventBox m_ExtTriggerThresholdRow;

    public SignalGeneratorExtTriggerThresholdView(SignalGeneratorExtTriggerThresholdViewModel vm)
    {
        m_VM = vm;

        Initialize();
        ApplyLocalization();

        // Called only after both bindings below are attached, so the current Available and
        // IsAdjustable values can reach them.
        m_VM.Invalidate();
    }

    private void Initialize()
    {
        m_Label = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5,
        };


        // Threshold supplies the entry's value and Range its bounds.
        m_ExtTriggerThresholdEntry = new CalculatorEntry<SignalGeneratorExtTriggerThresholdViewModel>(m_VM, vm => vm.Threshold, vm => vm.Range);
        m_CompositeDisposable.Add(m_ExtTriggerThresholdEntry);

        m_ExtTriggerThresholdRow = new EventBox
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true
        };
        // The EventBox makes the whole expanded row clickable, not only the entry's own area.
        m_ExtTriggerThresholdRow.Add(m_ExtTriggerThresholdEntry);
        m_ExtTriggerThresholdRow.ButtonReleaseEvent += ExtTriggerThresholdRow_OnButtonRelease;

        // The row is passed in so the group shows it between the buttons while keeping its click
        // handler.
        m_PlusMinusGroup = new PlusMinusGroup(m_ExtTriggerThresholdRow, m_VM.Previous, m_VM.Next, Helpers.Definitions.UpDownGroupDimensions.ButtonWidth) { HeightRequest = 22, Halign = Align.Start, WidthRequest = 128 };
        m_CompositeDisposable.Add(m_PlusMinusGroup);

        var themeProvider = new Helpers.Theme.ThemedCssProvider();
        m_CompositeDisposable.Add(themeProvider);

        themeProvider.ThemeWidget(m_Label);
        m_ExtTriggerThresholdEntry.StyleContext.AddClass("velbebex_medium_font_size");

        Attach(m_Label, 0, 0, 3, 1);
        Attach(m_PlusMinusGroup, 0, 1, 2, 1);
    }

    private void ApplyLocalization()
    {
        m_CompositeDisposable.Add(m_Label.Localize(ExtTriggerThresholdRefId));

        // Visible follows Available directly, with no handler in between.
        m_CompositeDisposable.Add(this.AttachPropertyUp(m_VM, () => Visible, () => m_VM.Available));
        // Only the buttons follow IsAdjustable, so the entry row can stay clickable while stepping
        // is disabled.
        m_CompositeDisposable.Add(m_PlusMinusGroup.AttachPropertyUp(m_VM, () => m_PlusMinusGroup.Sensitive, () => m_VM.IsAdjustable));
    }

    private void ExtTriggerThresholdRow_OnButtonRelease(object? o, ButtonReleaseEventArgs args)
    {
        // Only button 1, the primary button, opens the popup.
        if (args.Event.Button == 1)
        {
            m_ExtTriggerThresholdEntry.ShowPopup();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detached first, so no click can reach a disposed entry while the disposables are
            // released.
            m_ExtTriggerThresholdRow.ButtonReleaseEvent -= ExtTriggerThresholdRow_OnButtonRelease;

            m_CompositeDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
