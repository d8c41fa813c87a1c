/*
 * Shows the low cutoff threshold as an editable calculator entry between minus and plus buttons,
 * tied to the view model's Threshold, Range and decrease/increase commands. The constructor builds
 * the widgets, then binds them, then calls Invalidate, so the bindings exist before the view model
 * pushes its current values. The Enabled flag controls both the sensitivity of the buttons and
 * whether a left click opens the calculator popup. Every widget, binding and event subscription
 * goes into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using GLib;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Converters;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Options;

public class ProbeOptionsLowCutoffFrequencyView : VBox {
    private readonly ProbeOptionsLowCutoffFrequencyViewModel viewModel;
    private PlusMinusGroup plusMinusGroup;
    private CalculatorEntry<ProbeOptionsLowCutoffFrequencyViewModel> calculatorEntry;
    private readonly CompositeDisposable disposables = [];
    private EventBox eventBox;

    public ProbeOptionsLowCutoffFrequencyView(ProbeOptionsLowCutoffFrequencyViewModel viewModel) {
        this.viewModel = viewModel;
        BuildInterface();
        BindInterface();
        this.viewModel.Invalidate();
    }

    private void BuildInterface() {
        calculatorEntry = new CalculatorEntry<ProbeOptionsLowCutoffFrequencyViewModel>(viewModel, vm => vm.Threshold, vm => vm.Range);
        disposables.Add(calculatorEntry);
        // The entry sits inside an EventBox so that mouse releases over it reach OnButtonClicked.
        eventBox = new EventBox {
            calculatorEntry
        };
        disposables.Add(eventBox);
        eventBox.ButtonReleaseEvent += OnButtonClicked;
        // Registered with the other disposables so that disposing the view also detaches the
        // handler.
        disposables.AddDisposeAction(() => eventBox.ButtonReleaseEvent -= OnButtonClicked);
        plusMinusGroup = new PlusMinusGroup(eventBox, viewModel.DecreaseCommand, viewModel.IncreaseCommand) {
            Halign = Align.Fill,
            Hexpand = true,
            HeightRequest = 22,
        };
        disposables.Add(plusMinusGroup);
        // Holds the plus/minus control at a requested width of 128 pixels, aligned to the start;
        // the empty HBox packed beside it takes the leftover width.
        var wrapperEntryWidth = new EventBox() {
            WidthRequest = 128,
            Halign = Align.Start,
        };
        disposables.Add(wrapperEntryWidth);
        wrapperEntryWidth.Add(plusMinusGroup);
        var wrapper = new HBox();
        disposables.Add(wrapper);
        wrapper.PackStart(wrapperEntryWidth, true, true, 0);
        wrapper.PackStart(new HBox(), true, true, 0);
        this.PackStart(wrapper, false, false, 0);
    }

    private void BindInterface() {
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.Enabled, OnEnabled));
        disposables.Add(calculatorEntry.Localize(() => calculatorEntry.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.Threshold }, GtkConverters.EngineeringNumberConverter));
        // Applies the current Enabled value right away, alongside the subscription above.
        plusMinusGroup.Sensitive = viewModel.Enabled;
    }

    private void OnButtonClicked(object o, ButtonReleaseEventArgs e) {
        // Only the primary button (1) opens the popup, and only while the view model is enabled.
        if (e.Event.Button == 1) {
            if (viewModel.Enabled) {
                calculatorEntry.ShowPopup();
            }
        }
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }

    private void OnEnabled(bool enabled) => plusMinusGroup.Sensitive = enabled;
}
