/*
 * Shows one digital port as a row: a name label and a value label sit in a clickable box, and that
 * box is handed to a plus/minus control that runs the view model's threshold decrement and
 * increment commands. The constructor builds the widgets first, then attaches bindings, then calls
 * Invalidate on the view model, so the label fields exist before any binding touches them. The
 * value label shows either the threshold or a localized status text, recomputed whenever any of
 * three bound properties changes. A sensitivity property swaps a CSS class on both labels. Every
 * subscription, provider and child control goes into one CompositeDisposable that Dispose
 * releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;

using GLib;

using Gtk;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.DigitalChannels;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

using GarraRioViews;

using Object = GLib.Object;

namespace GarraRio.GTK.DigitalChannels;

public class DigitalPortGroupView : VBox
{
    public DigitalPortGroupView(DigitalPortGroupViewModel viewModel)
    {
        groupViewModel = viewModel;
        channelIndex = viewModel.ChannelIndex;

        buildLayout();
        setupBindings();
        groupViewModel.Invalidate();
    }

    /// <summary>
    /// Copied from the view model at construction, so later changes to the view model's
    /// ChannelIndex are not reflected here.
    /// </summary>
    public int ChannelIndex { get { return channelIndex; } }

    private void buildLayout()
    {
        Margin = 0;
        WidthRequest = UpDownGroupDimensions.NormalWidth;

        portNameLabel = new Label { Valign = Align.Center, Halign = Align.Start, Hexpand = false, Vexpand = true, Justify = Justification.Left, MarginLeft = 1 };
        valueLabel = new Label { Valign = Align.Center, Halign = Align.End, Hexpand = true, Vexpand = true, Justify = Justification.Right, MarginRight = 1 };

        Grid grid = new Grid { ColumnHomogeneous = false, Halign = Align.Fill, Hexpand = true };
        grid.Attach(portNameLabel, 0, 0, 1, 1);
        grid.Attach(valueLabel, 1, 0, 1, 1);
        
        // The grid is wrapped in an EventBox because plain GTK labels receive no button events;
        // releasing a button anywhere over the name or value opens the options panel.
        EventBox labelButton = new EventBox { grid };
        labelButton.ButtonReleaseEvent += onLabelButtonReleased;
        
        // Unhooks the handler when the disposables are released, so the event box no longer
        // references this view.
        disposables.Add(Disposable.Create(() => labelButton.ButtonReleaseEvent -= onLabelButtonReleased));

        // The event box is passed to PlusMinusGroup rather than packed into this box, so the
        // labels appear only through that control.
        plusMinusGroup = new PlusMinusGroup(labelButton, groupViewModel.DecrementThresholdCommand, groupViewModel.IncrementThresholdCommand, 20, 11, false, false) { HeightRequest = 22, Valign = Align.Center, Halign = Align.Fill };
        disposables.Add(plusMinusGroup);

        PackStart(plusMinusGroup, false, false, 0);

        setupStyling();
        ShowAll();
    }

    private void setupStyling()
    {
        const string scssData =
            """

            @define-color sensitiveFg {{ButtonNormalForegroundColor}};
            @define-color unsensitiveFg {{DialogForegroundColor}};

            .sensitive {
              color: @sensitiveFg;
            }

            .unsensitive {
              color: @unsensitiveFg;
            }

            """;

        ThemeCssProvider provider = new ThemeCssProvider(scssData, null);
        // Picks the starting class from the current IsSensitive value; onSensitiveChanged swaps it
        // later when the binding reports a change.
        string classToUse = groupViewModel.IsSensitive ? "sensitive" : "unsensitive";
        provider.ThemeWidget(portNameLabel, [classToUse], false);
        provider.ThemeWidget(valueLabel, [classToUse], false);
        disposables.Add(provider);
    }

    private void setupBindings()
    {
        disposables.Add(portNameLabel.AttachPropertyUp(groupViewModel, () => portNameLabel.Text, () => groupViewModel.PortName));
        // Each AttachMethodUp registers a handler for one view model property; the three
        // value-related handlers all call updateValueText with the changed value plus the current
        // values of the other two.
        disposables.Add(groupViewModel.AttachMethodUp(() => groupViewModel.PortThreshold, onPortThresholdChanged));
        disposables.Add(groupViewModel.AttachMethodUp(() => groupViewModel.StatusVisible, onStatusVisibleChanged));
        disposables.Add(groupViewModel.AttachMethodUp(() => groupViewModel.Status, onStatusChanged));
        disposables.Add(groupViewModel.AttachMethodUp(() => groupViewModel.IsSensitive, onSensitiveChanged));
    }

    private void onPortThresholdChanged(Velbebex.Common.Types.Engineering.IEngineeringNumber threshold )
    {
        updateValueText(this.groupViewModel.StatusVisible, threshold, this.groupViewModel.Status);
    }

    private void onStatusVisibleChanged(bool visible)
    {
        updateValueText(visible, this.groupViewModel.PortThreshold, this.groupViewModel.Status);
    }

    private void onStatusChanged(string status)
    {
        updateValueText(this.groupViewModel.StatusVisible, this.groupViewModel.PortThreshold, status);
    }

    private void updateValueText(bool visible, Velbebex.Common.Types.Engineering.IEngineeringNumber port, string status)
    {
        // When StatusVisible is false the threshold is formatted with ToString(3, true, true);
        // when true the status is appended to "DigitalPorts.PortStatus." to form a localizer key,
        // so a status "High" looks up "DigitalPorts.PortStatus.High".
        this.valueLabel.Text = !visible ? port.ToString(3, true, true) : this.localizer.GetString("DigitalPorts.PortStatus." + status);
    }

    private void onSensitiveChanged(bool sensitive)
    {
        // Removing the opposite class before adding keeps only one of the two on each label, so
        // its colour never depends on which CSS rule wins.
        if (sensitive)
        {
            if (portNameLabel.StyleContext.HasClass("unsensitive"))
                portNameLabel.StyleContext.RemoveClass("unsensitive");

            portNameLabel.StyleContext.AddClass("sensitive");

            if (valueLabel.StyleContext.HasClass("unsensitive"))
                valueLabel.StyleContext.RemoveClass("unsensitive");

            valueLabel.StyleContext.AddClass("sensitive");
        }
        else
        {
            if (this.portNameLabel.StyleContext.HasClass("sensitive"))
                this.portNameLabel.StyleContext.RemoveClass("sensitive");

            this.portNameLabel.StyleContext.AddClass("unsensitive");

            if (this.valueLabel.StyleContext.HasClass("sensitive"))
                this.valueLabel.StyleContext.RemoveClass("sensitive");

            this.valueLabel.StyleContext.AddClass("unsensitive");
        }
    }
    
    private void onLabelButtonReleased(object sender, ButtonReleaseEventArgs args)
    {
        // Runs with a null parameter whichever mouse button was released.
        groupViewModel.OpenOptionsPanelCommand.Execute(null);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the bindings, the event unsubscription, the theme provider and the
            // plus/minus control before the base widget is torn down.
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    private readonly DigitalPortGroupViewModel groupViewModel;
    private Label portNameLabel;
    private Label valueLabel;
    private PlusMinusGroup plusMinusGroup;
    private readonly int channelIndex;
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
}
