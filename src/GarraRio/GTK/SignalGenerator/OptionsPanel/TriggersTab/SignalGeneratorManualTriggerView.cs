/*
 * Shows a single trigger-now button. Clicks on the button go to the view model's ManualTrigger
 * observer, and the grid's visibility follows Available.
 */
using Gtk;
using System.Reactive.Disposables;

using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

public class SignalGeneratorManualTriggerView : Grid
{
    private const string SignalGeneratorTriggerNowLabelRefId = "SigGen.TriggerNowLabel";

    /// <summary>
    /// A static field, so it is resolved once and shared by every instance of this view.
    /// </summary>
    private static readonly Localizer ms_Localizer = VelbebexIoC.Default.Resolve<Localizer>();

    private readonly SignalGeneratorManualTriggerViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();

    private FixedButton m_TriggerButton;

    public SignalGeneratorManualTriggerView(SignalGeneratorManualTriggerViewModel vm)
    {
        m_VM = vm;

        InitialseUi();
        ApplyLocalisation();

        m_VM.Invalidate();
    }

    private void InitialseUi()
    {
        // The caption is read once as a plain string and is not bound, so it keeps the text it had
        // when the view was built.
        m_TriggerButton = new FixedButton(ms_Localizer.GetString(SignalGeneratorTriggerNowLabelRefId), true, true)
        {
            Halign = Align.Start,
            Hexpand = false,
            MarginTop = 5,
            WidthRequest = 190,
            HeightRequest = 22
        };

        m_CompositeDisposable.Add(m_TriggerButton);

        Attach(m_TriggerButton, 0, 0, 1, 1);
    }

    private void ApplyLocalisation()
    {
        // Forwards button clicks to ManualTrigger; the subscription is released on disposal.
        m_CompositeDisposable.Add(m_TriggerButton.AttachObserver(m_VM.ManualTrigger));

        // Available drives the grid's Visible property through a binding.
        m_CompositeDisposable.Add(this.AttachPropertyUp(m_VM, () => Visible, () => m_VM.Available));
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
