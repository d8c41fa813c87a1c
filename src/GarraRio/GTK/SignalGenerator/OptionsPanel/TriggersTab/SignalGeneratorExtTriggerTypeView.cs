/*
 * Builds a label above a grid of buttons, one for each entry in AvailableExtTriggerTypes. Each
 * button's view comes from the view locator and is wrapped in a fixed-size box. Visibility of the
 * whole view is set from Available at start and then follows it through a binding. The located
 * views, their boxes, the theme provider and the bindings are all released together on disposal.
 */
using Gtk;
using System.Reactive.Disposables;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

public class SignalGeneratorExtTriggerTypeView : Grid
{
    private const string ExtTriggerTypeRefId = "SigGen.ExtTriggerTypeLabel";

    private readonly SignalGeneratorExtTriggerTypeViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();
    /// <summary>
    /// Resolved from the default IoC container when the instance is created, before the constructor
    /// body runs.
    /// </summary>
    private readonly IViewLocator m_ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

    public SignalGeneratorExtTriggerTypeView(SignalGeneratorExtTriggerTypeViewModel vm)
    {
        m_VM = vm;

        InitialiseUi();
        ApplyLocalization();

        m_VM.Invalidate();
    }

    private void InitialiseUi()
    {
        var label = new Label
        {
            Halign = Align.Start,
            Hexpand = true,
            Valign = Align.End,
            HeightRequest = 15
        };
        m_CompositeDisposable.Add(label.Localize(ExtTriggerTypeRefId));

        var themeProvider = new ThemedCssProvider();

        m_CompositeDisposable.Add(themeProvider);
        themeProvider.ThemeWidget(label);

        var typeButtons = new Grid
        {
            Halign = Align.Start,
            Hexpand = false,
            Valign = Align.Start,
            Vexpand = false,
            ColumnHomogeneous = true,
            RowHomogeneous = true,
            MarginTop = 5
        };

        // Counts the choices placed so far and gives the next choice's grid position.
        var noOfChoices = 0;

        foreach (var choice in m_VM.AvailableExtTriggerTypes)
        {
            var view = CreateChoiceViewFor(choice);
            // Places three choices per row: index 3 goes to column 0, row 1, and index 5 to column
            // 2, row 1.
            typeButtons.Attach(view, noOfChoices % 3, noOfChoices / 3, 1, 1);

            ++noOfChoices;
        }

        Attach(label, 0, 0, 1, 1);
        Attach(typeButtons, 0, 1, 1, 1);
    }

    private void ApplyLocalization()
    {
        // Set directly so that the view is already correct before the binding first reports a
        // value.
        Visible = m_VM.Available;

        m_CompositeDisposable.Add(this.AttachMethodUp<bool>(m_VM, () => m_VM.Available, OnRefresh));
    }

    private void OnRefresh(bool available)
    {
        Visible = available;
    }

    private Widget CreateChoiceViewFor(SignalGeneratorExtTriggerTypeChoiceViewModel vm)
    {
        // The as cast gives null if the located view is not a Widget.
        var view = m_ViewLocator.CreateView(vm) as Widget;
        m_CompositeDisposable.Add(view);

        var box = new FixedBox(true, true);
        box.Add(view);
        // The box takes the view's requested size, or falls back to 64 by 64 when the view is
        // null.
        box.WidthRequest = view?.WidthRequest ?? 64;
        box.HeightRequest = view?.HeightRequest ?? 64;
        // The view and its box are both owned here and disposed with this grid.
        m_CompositeDisposable.Add(box);

        return box;
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_CompositeDisposable.Dispose();
        }
        base.Dispose(disposing);
    }
}
