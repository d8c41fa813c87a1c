/*
 * Shows one external trigger type choice as a rounded, 64 by 64 image-and-label button. Activating
 * the button is forwarded to the view model's Select observer, and changes to the view model's
 * IsSelected flag are sent back to restyle the button.
 */
using Gtk;
using System.Reactive.Disposables;


using Velbebex.MVVM.Base;
using Velbebex.MVVM.Binding;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls.OptionPanelButton;
using GarraRio.GTK.Helpers.Definitions;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab;

/// <summary>
/// View that represents a possible choice for the <see cref="SignalGeneratorExtTriggerTypeChoiceViewModel"/>.
/// </summary>
public class SignalGeneratorExtTriggerTypeChoiceView : ColouredImageLabelButton
{
    private readonly SignalGeneratorExtTriggerTypeChoiceViewModel m_VM;
    private readonly CompositeDisposable m_CompositeDisposable = new();

    /// <summary>
    /// Our constructor.
    /// </summary>
    /// <param name="vm">The view model.</param>
    public SignalGeneratorExtTriggerTypeChoiceView(SignalGeneratorExtTriggerTypeChoiceViewModel vm)
        : base(vm.TitleResourceId, vm.ImageResourceId, PositionType.Bottom, false, Dimensions.ImageButtonSize.Width, Dimensions.ImageButtonSize.Height, Align.Center, Align.Center, null)
    {
        m_VM = vm;

        WidthRequest = 64;
        HeightRequest = 64;

        // The starting selection is copied before the bindings are attached, so the first render
        // already matches the view model.
        IsSelected = m_VM.IsSelected;
        Rounded = true;

        ApplyLocalization();
        m_VM.Invalidate();
    }

    private void ApplyLocalization()
    {
        // Connects the button to Select; this subscription is released on disposal.
        m_CompositeDisposable.Add(this.AttachObserver(m_VM.Select));

        m_CompositeDisposable.Add(m_VM.AttachMethodUp(() => m_VM.IsSelected, OnIsSelectedChanged));
        // Applies the selected style once for the current Selected value, right after the bindings
        // are added.
        UpdateButtonSelectedStylePerFlag(Selected);
    }

    private void OnIsSelectedChanged(bool selected)
    {
        IsSelected = selected;
        // Passes the current State back through the state-change handling so the button is redrawn
        // for the new selection.
        OnStateChanged(State);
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
