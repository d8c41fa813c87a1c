/*
 * Builds a grid with a label above a cycles-per-trigger entry that sits between minus and plus
 * buttons, all driven by one view model. The constructor builds the widgets first, then adds the
 * label text and the Available binding, then calls Invalidate on the view model. A primary-button
 * click anywhere on the entry row opens the entry's popup. The PlusMinusGroup is given the view
 * model's Previous and Next. Every disposable made here goes into one CompositeDisposable, which
 * is released when the grid is disposed.
 */
using Gtk;
using System;
using System.Reactive.Disposables;

using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

public class SignalGeneratorCyclesPerTriggerView : Grid
{
    private const string CyclesPerTriggerRefId = "SigGen.CyclesPerTriggerLabel";

    private readonly SignalGeneratorCyclesPerTriggerViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();

    private PlusMinusGroup m_PlusMinusGroup;
    private CalculatorEntry<SignalGeneratorCyclesPerTriggerViewModel> m_CyclePerTriggerEntry;
    private Label m_Label;
    private EventBox m_CyclesPerTriggerRow;

    public SignalGeneratorCyclesPerTriggerView(SignalGeneratorCyclesPerTriggerViewModel vm)
    {
        m_VM = vm;

        Initialize();
        ApplyLocalization();

        // Runs last, after every binding exists, so any change notifications it raises reach
        // subscribers that are already attached.
        m_VM.Invalidate();
    }

    private void Initialize()
    {
        m_Label = new Label
        {
            Halign = Align.Start,
            HeightRequest = 15,
            MarginBottom = 5
        };

        // The entry takes the view model and two selectors: CyclesPerTrigger for its value and
        // Range for its bounds.
        m_CyclePerTriggerEntry = new CalculatorEntry<SignalGeneratorCyclesPerTriggerViewModel>(m_VM, vm => vm.CyclesPerTrigger, vm => vm.Range);
        m_CompositeDisposable.Add(m_CyclePerTriggerEntry);

        m_CyclesPerTriggerRow = new EventBox
        {
            Halign = Align.Fill,
            Hexpand = true,
            Valign = Align.Fill,
            Vexpand = true
        };
        // The entry is wrapped in an EventBox so that a click anywhere in the row, which fills and
        // expands in both directions, reaches the handler below.
        m_CyclesPerTriggerRow.Add(m_CyclePerTriggerEntry);
        m_CyclesPerTriggerRow.ButtonReleaseEvent += CyclesPerTriggerRow_OnButtonRelease;

        // The group wraps the row, not the bare entry, so the row's click handler stays in effect
        // inside it; the group is 128 by 22 pixels.
        m_PlusMinusGroup = new PlusMinusGroup(m_CyclesPerTriggerRow, m_VM.Previous, m_VM.Next, Helpers.Definitions.UpDownGroupDimensions.ButtonWidth) { HeightRequest = 22, Halign = Align.Start, WidthRequest = 128 };
        m_CompositeDisposable.Add(m_PlusMinusGroup);

        var themeProvider = new Helpers.Theme.ThemedCssProvider();
        m_CompositeDisposable.Add(themeProvider);

        themeProvider.ThemeWidget(m_Label);
        m_CyclePerTriggerEntry.StyleContext.AddClass("velbebex_medium_font_size");

        // The label spans three columns in row 0, and the group spans two columns in row 1.
        Attach(m_Label, 0, 0, 3, 1);
        Attach(m_PlusMinusGroup, 0, 1, 2, 1);
    }

    private void ApplyLocalization()
    {
        m_CompositeDisposable.Add(m_Label.Localize(CyclesPerTriggerRefId));

        // OnRefresh receives each pushed value of Available; the subscription is kept so that
        // disposal detaches it.
        m_CompositeDisposable.Add(this.AttachMethodUp<bool>(m_VM, () => m_VM.Available, OnRefresh));
    }

    private void CyclesPerTriggerRow_OnButtonRelease(object? o, ButtonReleaseEventArgs args)
    {
        // Button 1 is the primary mouse button; releases of any other button are ignored.
        if (args.Event.Button == 1)
        {
            m_CyclePerTriggerEntry.ShowPopup();
        }
    }

    /// <summary>
    /// One flag sets the entry, the buttons and the grid together, so a hidden view is also
    /// insensitive.
    /// </summary>
    private void OnRefresh(bool visible)
    {
        m_CyclePerTriggerEntry.Sensitive = visible;
        m_PlusMinusGroup.Sensitive = visible;
        Visible = visible;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The handler is removed before the disposables are released, so a late click cannot
            // reach ShowPopup on a disposed entry.
            m_CyclesPerTriggerRow.ButtonReleaseEvent -= CyclesPerTriggerRow_OnButtonRelease;

            m_CompositeDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
