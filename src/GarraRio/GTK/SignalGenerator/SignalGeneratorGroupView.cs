/*
 * Builds and drives a clickable tile that summarises a signal generator. The tile has a title row
 * with frequency and sweep labels, and a value row with an off label, a wave-shape image, a
 * trigger image and an amplitude field, all inside an event box that a DoubleUpDownGroup is built
 * around. The constructor lays out the widgets, binds view-model properties, then calls
 * Invalidate. Most property changes funnel into UpdateDisplay, which rewrites every text,
 * visibility and the wave image at once. Everything created or subscribed goes into one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using Gtk;

using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.SignalGenerator;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.SignalGenerator;

public class SignalGeneratorGroupView : Grid {
    /// <summary>
    /// Source of every displayed value and of the command run on click; set once in the
    /// constructor.
    /// </summary>
    private readonly SignalGeneratorGroupViewModel viewModel;

    private const string DefaultWaveImageResourceId = "IconsImages.SignalGenerator_Sine_216x136";

    private const string TriggerImageResourceId = "IconsImages.SignalGenerator_TriggerLozenge_68x68";

    private GarraRio.GTK.Controls.DoubleUpDownGroup upDownGroup;

    private EventBox eventBox;

    private Label titleLabel;

    private Label offLabel;

    private GarraRio.GTK.Controls.FixedSizedTextBox amplitudeTextBox;

    private Label frequencyLabel;

    private Label sweepLabel;

    private ThemedImage waveTypeImage;

    private ThemedImage triggerImage;

    /// <summary>
    /// Resolved from the IoC container per instance; it turns resource keys into text and supplies
    /// the CultureChanged stream.
    /// </summary>
    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

    /// <summary>
    /// Holds widgets, the theme provider, the handler-detach action and all subscriptions, so one
    /// Dispose undoes the whole setup.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public SignalGeneratorGroupView(SignalGeneratorGroupViewModel vm)
    {
        viewModel = vm;

        // Order matters: BindViewModel uses labels that exist only after BuildLayout, and
        // Invalidate runs last, once every handler is attached.
        BuildLayout();
        BindViewModel();
        viewModel.Invalidate();
    }

    private void BuildLayout()
    {
        Halign = Align.Fill;
        Hexpand = true;
        Valign = Align.Fill;
        Vexpand = true;

        eventBox = CreateEventBox();
        disposables.Add(eventBox);

        // Only the event box takes pointer input: a primary-button release opens the panel, and
        // entering or leaving switches the value widgets between hover and normal styling.
        eventBox.ButtonReleaseEvent += new ButtonReleaseEventHandler(OnButtonRelease);
        eventBox.EnterNotifyEvent += new EnterNotifyEventHandler(OnEnterNotify);
        eventBox.LeaveNotifyEvent += new LeaveNotifyEventHandler(OnLeaveNotify);

        // Registered as a disposable so the three handlers are detached when the tile is disposed.
        disposables.Add(System.Reactive.Disposables.Disposable.Create(DetachEventBoxHandlers));

        // The up/down group is built around the event box and binds its button actions itself.
        upDownGroup = new DoubleUpDownGroup(eventBox, viewModel.PreviousFrequency, viewModel.NextFrequency, viewModel.PreviousAmplitude, viewModel.NextAmplitude, 20, true, false) {
            WidthRequest = UpDownGroupDimensions.NormalWidth, HeightRequest = UpDownGroupDimensions.NormalHeight, Halign = Align.Start, Vexpand = false, Hexpand = false, Margin = 0
        };

        disposables.Add(upDownGroup);

        Add(upDownGroup);

        ApplyTheme();

        // Their visibility follows the view model (UpdateDisplay), not a ShowAll of the tile or its parents.
        foreach (Widget w in new Widget[] { offLabel, waveTypeImage, triggerImage, amplitudeTextBox, frequencyLabel, sweepLabel }) w.NoShowAll = true;
        // The six widgets marked above keep the Visible values they were created with; the rest of
        // the tile is shown here.
        ShowAll();
    }

    /// <summary>
    /// The bottom row is built first but packed second, so it is the packing order that puts the
    /// title row on top.
    /// </summary>
    private FixedBox CreateEventBox()
    {
        VBox vBox = new VBox() {Vexpand = true, Valign = Align.Fill, Hexpand = false, Halign = Align.Fill};

        Widget widget = CreateBottomRow();
        Widget widget2 = CreateTopRow();

        vBox.PackStart(widget2, false, false, 0u);
        vBox.PackStart(widget, false, false, 0u);

        return new FixedBox(true, true) {Child = vBox, Valign = Align.Fill, Halign = Align.Fill};
    }

    /// <summary>
    /// All four widgets share cell 0,0 and overlap; the off label and the wave image take turns by
    /// SignalGeneratorEnabled, the trigger image is pushed right by its 25-pixel margin, and the
    /// amplitude field aligns to the end.
    /// </summary>
    private Widget CreateBottomRow()
    {
        var grid = new Grid() {MarginLeft = 5, MarginRight = 5, Vexpand = true, Valign = Align.Fill, Hexpand = true, Halign = Align.Fill};

        offLabel = new Label() {
            Halign = Align.Start, Valign = Align.Center, Visible = !viewModel.SignalGeneratorEnabled
        };

        disposables.Add(offLabel);

        grid.Attach(offLabel, 0, 0, 1, 1);

        // Without an image id the sine mask is used, the same fallback UpdateDisplay applies.
        waveTypeImage = new ThemedImage(viewModel.WaveTypeImageResourceId ?? "IconsImages.SignalGenerator_Sine_216x136", 27, 17) {
            Halign = Align.Start, Valign = Align.Center, Visible = viewModel.SignalGeneratorEnabled
        };

        disposables.Add(waveTypeImage);

        grid.Attach(WrapInFixedBox(waveTypeImage), 0, 0, 1, 1);

        triggerImage = new ThemedImage("IconsImages.SignalGenerator_TriggerLozenge_68x68", 17, 17) {
            Halign = Align.Start, MarginLeft = 25, Valign = Align.Center, Visible = viewModel.TriggerEnabled
        };

        disposables.Add(triggerImage);

        grid.Attach(triggerImage, 0, 0, 1, 1);

        // The width is pinned at 60 with end ellipsizing and cropping, so long amplitude text is
        // cut instead of widening the tile.
        amplitudeTextBox = new FixedSizedTextBox() {
            WidthRequest = 60, MaxWidth = 60, Ellipsize = Pango.EllipsizeMode.End, CropText = true, Xalign = 1f, Valign = Align.Center, Vexpand = true, Halign = Align.End, Hexpand = true, Visible = viewModel.FrequencyAvailable
        };

        disposables.Add(amplitudeTextBox);

        grid.Attach(amplitudeTextBox, 0, 0, 1, 1);

        return grid;
    }

    private Widget CreateTopRow()
    {
        var grid = new Grid() {MarginLeft = 5, MarginRight = 5, Vexpand = true, Valign = Align.Fill, Hexpand = true, Halign = Align.Fill};

        titleLabel = new Label() {
            Halign = Align.Start, Valign = Align.Center, Ellipsize = Pango.EllipsizeMode.End
        };

        disposables.Add(titleLabel);

        // The title aligns to the start and the values, in the next cell, to the end; where both do
        // not fit, the title is shortened.
        grid.Attach(titleLabel, 0, 0, 1, 1);

        // The frequency and sweep labels share cell 1,0 and are both end-aligned, so their
        // visibility flags decide which one shows.
        frequencyLabel = new Label() {
            Valign = Align.Center, Vexpand = true, Halign = Align.End, Hexpand = true, Visible = viewModel.FrequencyAvailable
        };

        disposables.Add(frequencyLabel);

        grid.Attach(frequencyLabel, 1, 0, 1, 1);

        sweepLabel = new Label() {
            Valign = Align.Center, Vexpand = true, Halign = Align.End, Hexpand = true, Visible = viewModel.ShowSweepLabel
        };

        disposables.Add(sweepLabel);

        grid.Attach(sweepLabel, 1, 0, 1, 1);

        return grid;
    }

    /// <summary>
    /// The FixedBox takes the child's own requested size and is tracked for disposal.
    /// </summary>
    private FixedBox WrapInFixedBox(Widget child)
    {
        FixedBox fixedBox = new FixedBox(true, true) {
            Child = child, HeightRequest = child.HeightRequest, WidthRequest = child.WidthRequest
        };

        disposables.Add(fixedBox);

        return fixedBox;
    }

    /// <summary>
    /// Availability and panel-open state act on the whole tile and on the up/down group; every
    /// other property, and culture changes, redraw through UpdateDisplay.
    /// </summary>
    private void BindViewModel()
    {
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.SignalGeneratorAvailable, OnSignalGeneratorAvailableChanged));
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsPanelOpen, OnIsPanelOpenChanged));

        disposables.Add(titleLabel.Localize("SigGen.SignalGeneratorShortLabel", false));
        disposables.Add(offLabel.Localize("CommonTerms.Off", false));
        disposables.Add(sweepLabel.Localize("SigGen.Sweep", false));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.Amplitude, OnAmplitudeChanged));
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.Frequency, OnFrequencyChanged));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.WaveTypeImageResourceId, OnWaveTypeImageChanged));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.FrequencyAvailable, OnFrequencyAvailableChanged));
        disposables.Add(viewModel.AttachMethodUp(() => viewModel.AmplitudeAvailable, OnAmplitudeAvailableChanged));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.SignalGeneratorEnabled, OnSignalGeneratorEnabledChanged));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.ShowSweepLabel, OnShowSweepLabelChanged));

        disposables.Add(viewModel.AttachMethodUp(() => viewModel.TriggerEnabled, OnTriggerEnabledChanged));

        disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
    }

    /// <summary>
    /// Forcing Prelight lets the :hover rules from ApplyTheme apply while the pointer is anywhere
    /// over the event box; the title is left out, so it keeps its colour.
    /// </summary>
    private void SetLabelsState(StateFlags state)
    {
        amplitudeTextBox.StyleContext.State = state;
        frequencyLabel.StyleContext.State = state;
        offLabel.StyleContext.State = state;
        sweepLabel.StyleContext.State = state;
    }

    private void ApplyTheme()
    {
        // The {{...}} placeholders are theme variables for ThemeCssProvider to fill in, and the
        // :hover colours apply only while a widget's state includes Prelight.
        const string css = "\r\n.title_label_colour {\r\n  color: {{UpDownGroupContainerEnabledTitleColor}};\r\n}\r\n\r\n.hover_text_color:hover {\r\n  color: {{UpDownGroupContainerHoverForegroundColor}};\r\n}\r\n\r\n.editablefield_label_colour:hover {\r\n  color: {{UpDownGroupContainerHoverForegroundColor}};\r\n}\r\n";

        var engine = new VariableSubstitutionEngine();

        // The variable resolves to "insensitive" for GTK 3.18 and to "disabled" by the
        // null-version fallback.
        engine.Define(
            "disabled", new List<VariableMapping>() {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"), new VariableMapping(null, "disabled")
            }
        );

        var themeProvider = new ThemeCssProvider(css, engine);

        // Each widget gets the medium font; the title uses the title colour, and the value widgets
        // use the editable-field colour with its hover variant.
        themeProvider.ThemeWidget(titleLabel, new[] {"velbebex_medium_font_size", "title_label_colour"}, false);
        themeProvider.ThemeWidget(offLabel, new[] {"velbebex_medium_font_size", "editablefield_label_colour"}, false);
        themeProvider.ThemeWidget(amplitudeTextBox, new[] {"velbebex_medium_font_size", "editablefield_label_colour"}, false);
        themeProvider.ThemeWidget(frequencyLabel, new[] {"velbebex_medium_font_size", "editablefield_label_colour"}, false);
        themeProvider.ThemeWidget(sweepLabel, new[] {"velbebex_medium_font_size", "editablefield_label_colour"}, false);

        disposables.Add(themeProvider);
    }

    private void OnEnterNotify(object sender, EnterNotifyEventArgs args)
    {
        SetLabelsState(StateFlags.Prelight);
    }

    private void OnLeaveNotify(object sender, LeaveNotifyEventArgs args)
    {
        SetLabelsState(StateFlags.Normal);
    }

    private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
    {
        // Only button 1 opens the panel; releases of other buttons are ignored.
        if (args.Event.Button != 1u) {
            return;
        }

        viewModel.ShowPanel.Execute(null);
    }

    /// <summary>
    /// Redraws from current view-model state, so handlers can ignore their arguments. When
    /// ToResourceString gives null, the "CommonTerms.Empty" key is looked up instead, and since
    /// every text passes through the localizer here, a culture change needs only another call.
    /// </summary>
    private void UpdateDisplay()
    {
        frequencyLabel.Text = localizer.GetString(Velbebex.Helpers.Extensions.Engineering.EngineeringNumberExtension.ToResourceString(viewModel.Frequency) ?? "CommonTerms.Empty");
        frequencyLabel.Visible = viewModel.FrequencyAvailable;
        amplitudeTextBox.ContentText = localizer.GetString(Velbebex.Helpers.Extensions.Engineering.EngineeringNumberExtension.ToResourceString(viewModel.Amplitude) ?? "CommonTerms.Empty");
        amplitudeTextBox.Visible = viewModel.AmplitudeAvailable;
        sweepLabel.Visible = viewModel.ShowSweepLabel;
        offLabel.Visible = !viewModel.SignalGeneratorEnabled;
        waveTypeImage.Visible = viewModel.SignalGeneratorEnabled;
        waveTypeImage.MaskResourceId = viewModel.WaveTypeImageResourceId ?? "IconsImages.SignalGenerator_Sine_216x136";
        triggerImage.Visible = viewModel.TriggerEnabled;
    }

    /// <summary>
    /// The gathered disposables are released only on an explicit dispose, before the base widget.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Fresh delegates still remove the subscriptions from BuildLayout, because delegates compare
    /// equal by target and method.
    /// </summary>
    private void DetachEventBoxHandlers()
    {
        eventBox.ButtonReleaseEvent -= new ButtonReleaseEventHandler(OnButtonRelease);
        eventBox.EnterNotifyEvent -= new EnterNotifyEventHandler(OnEnterNotify);
        eventBox.LeaveNotifyEvent -= new LeaveNotifyEventHandler(OnLeaveNotify);
    }

    /// <summary>
    /// Hides or shows the whole tile, not only its contents.
    /// </summary>
    private void OnSignalGeneratorAvailableChanged(bool value)
    {
        Visible = value;
    }

    /// <summary>
    /// Marks the up/down group selected while the panel is open.
    /// </summary>
    private void OnIsPanelOpenChanged(bool value)
    {
        upDownGroup.SetSelectedState(viewModel.IsPanelOpen);
    }

    private void OnAmplitudeChanged(EngineeringNumber value)
    {
        UpdateDisplay();
    }

    private void OnFrequencyChanged(EngineeringNumber value)
    {
        UpdateDisplay();
    }

    private void OnWaveTypeImageChanged(string value)
    {
        UpdateDisplay();
    }

    private void OnFrequencyAvailableChanged(bool value)
    {
        UpdateDisplay();
    }

    private void OnAmplitudeAvailableChanged(bool value)
    {
        UpdateDisplay();
    }

    private void OnSignalGeneratorEnabledChanged(bool value)
    {
        UpdateDisplay();
    }

    private void OnShowSweepLabelChanged(bool value)
    {
        UpdateDisplay();
    }

    private void OnTriggerEnabledChanged(bool value)
    {
        UpdateDisplay();
    }

    private void OnCultureChanged(CultureInfo culture)
    {
        UpdateDisplay();
    }
}
