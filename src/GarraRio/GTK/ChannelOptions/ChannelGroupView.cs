/*
 * Renders one channel as a compact, clickable tile with a colored name, a range text, up to four
 * small status labels and two overlapping "unavailable" help icons, all kept in step with a
 * ChannelGroupViewModel. The constructor builds the widgets, then subscribes one handler per
 * view-model property, and most handlers simply rebuild the status labels or the range text from
 * the view model's current values. Theme CSS is generated from the channel color and reloaded on
 * the main thread whenever the color or availability changes. Every subscription, themed widget
 * and child control goes into one CompositeDisposable that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

using Gtk;
using Pango;

using Velbebex.Common.DalDefinitions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Resources;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Services.Converters;
using Velbebex.ViewModels.ChannelOptions;

using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;

using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;

using GarraRioViews;


namespace GarraRio.GTK.ChannelOptions
{
    /// <summary>
    /// Individual Group View Class, allows different channels to be displayed/hidden/recolored
    /// </summary>
    public class ChannelGroupView : EventBox
    {
        /// <summary>
        /// Wraps the range button with the view model's Previous and Next actions; its selected
        /// state mirrors IsPanelOpen through Panel_Updated.
        /// </summary>
        private PlusMinusGroup _upDownGroup;
        private EventBox _channelRangeButton;
        private FixedSizedTextBox _channelHeader;
        private FixedSizedTextBox _channelRange;
        private VBox _middlePanel;
        /// <summary>
        /// Source of every value this view shows; it is read again on each rebuild rather than
        /// cached.
        /// </summary>
        private readonly ChannelGroupViewModel _vm;
        /// <summary>
        /// Created by the first HandleThemeUpdate call and reused afterwards; CreateNewLabel and
        /// Initialize need it to exist before any label is themed.
        /// </summary>
        private ThemeCssProvider _theme;
        private ContextHelpButton _blockedHelpButton;
        private ContextHelpButton _softBlockedHelpButton;
        private ThemedSlider _scrolledParentContainer;

        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Holds every status label built by the last UpdateLabels call, including any beyond the
        /// four that are packed, so hover styling reaches all of them.
        /// </summary>
        private readonly List<Label> _subLabels = new List<Label>();

        /// <summary>
        /// Channel Group View constructor, taking in it's accompanying view model as a parameter
        /// </summary>
        /// <param name="vm"></param>
        public ChannelGroupView(ChannelGroupViewModel vm)
        {
            // Initialize runs before AttachToProperties, so every widget a handler touches already
            // exists when the subscriptions are made.
            _vm = vm;

            Initialize();
            AttachToProperties();

            _disposables.Add(_localizer.CultureChanged.Subscribe(Localizer_CulturedChanged));

            //Smart Devices appear to update the ViewModels last enabling the search to fail.
            // By calling Invalidate here the view will correctly enable based on which channel is enabled.
            _vm.Invalidate();
        }

        /// <summary>
        /// Runs on each culture change so resource-based texts are looked up again in the new
        /// language.
        /// </summary>
        private void Localizer_CulturedChanged(System.Globalization.CultureInfo obj)
        {
            Localize();
        }

        private void Localize()
        {
            // Both texts are built from localizer resource keys, so both must be rebuilt.
            CreateRangeString();
            UpdateLabels();
        }

        /// <summary>
        /// Declare general, view-wide properties and events
        /// </summary>
        void Initialize()
        {
            Name = nameof(ChannelGroupView);

            // Must run before GetContentWidget, because UpdateLabels inside it themes labels
            // through _theme and would find it null otherwise.
            HandleThemeUpdate();

            Margin = 0;

            var contentWidget = GetContentWidget();

            // The whole content area sits inside this event box so a click anywhere on it can open
            // the channel panel, and so pointer enter and leave can be tracked for hover styling.
            _channelRangeButton = new EventBox
            {
                Margin = 0,
                Accessible = { Name = _vm.ChannelName + "ChannelRangeButton" },
                ResizeMode = Gtk.ResizeMode.Immediate,
                Valign = Gtk.Align.Fill,
                Halign = Gtk.Align.Fill,
                Child = contentWidget,
            };

            _upDownGroup = new PlusMinusGroup(_channelRangeButton, _vm.Previous, _vm.Next, 20, 11, true, false)
            {
                WidthRequest = GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.NormalWidth,
                HeightRequest = GarraRio.GTK.Helpers.Definitions.UpDownGroupDimensions.NormalHeight,
                Halign = Gtk.Align.Start,
                Vexpand = false,
                Hexpand = false,
                Margin = 0
            };

            _disposables.Add(_upDownGroup);

            // Soft and hard unavailability each get their own icon and message, both resolved from
            // the status converter.
            _softBlockedHelpButton = new ContextHelpButton(
                ChannelUnavailableStatusConverter.GetMessageResourceId(ChannelUnavailableStatus.Soft),
                ChannelUnavailableStatusConverter.GetIconResourceId(ChannelUnavailableStatus.Soft));

            _blockedHelpButton = new ContextHelpButton(
                ChannelUnavailableStatusConverter.GetMessageResourceId(ChannelUnavailableStatus.Hard),
                ChannelUnavailableStatusConverter.GetIconResourceId(ChannelUnavailableStatus.Hard));

            _disposables.Add(_softBlockedHelpButton);
            _disposables.Add(_blockedHelpButton);

            // Both help buttons take the same grid cell and overlap; IsChannelBlocked_Updated
            // makes sure at most one is visible.
            var grid = new Grid { Margin = 0 };
            grid.Attach(_softBlockedHelpButton, 1 * 47, 1 * 2, 1 * 5, 4 * 2);
            grid.Attach(_blockedHelpButton, 1 * 47, 1 * 2, 1 * 5, 4 * 2);
            grid.Attach(_upDownGroup, 1 * 0, 2 * 0, 3 * 20, 1 * 20);

            _channelRangeButton.ButtonReleaseEvent += ChannelRangeButtonRelease;
            _channelRangeButton.EnterNotifyEvent += ChannelRangeButtonExpose;
            _channelRangeButton.LeaveNotifyEvent += ChannelRangeButtonLeave;

            Child = grid;

            // The channel color lives in the generated CSS class rather than on the widget, so a
            // color change only needs the CSS reloaded, not the header re-themed.
            _theme.ThemeWidget(_channelHeader, new[] { "cgv_channel_color" }, false);

            ShowAll();
        }

        Widget GetContentWidget()
        {
            var grid = new Grid
            {
                Name = "ChannelGroupViewContainer",
                Halign = Gtk.Align.Fill,
                Vexpand = false,
                Hexpand = true
            };

            var leftPanel = new VBox
            {
                Name = "ChannelGroupViewLeftPanel",
                Halign = Gtk.Align.Start
            };

            _middlePanel = new VBox
            {
                Name = "ChannelGroupViewRightPanel",
                Halign = Gtk.Align.End,
                Hexpand = true,
                MarginRight = 0,
            };

            // Column 0 expands to hold the name and range, while column 1 is held at 40 pixels;
            // the 40 passed when fitting status labels matches this width.
            var innerContent = new FixedBox(true, true) { Hexpand = true, Vexpand = true };
            innerContent.Add(leftPanel);

            var outerContent = new FixedBox(true, true) { Hexpand = false, WidthRequest = 40 };
            outerContent.Add(_middlePanel);

            grid.Attach(innerContent, 0, 0, 1, 1);
            grid.Attach(outerContent, 1, 0, 1, 1);

            _channelHeader = new FixedSizedTextBox
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Gtk.Align.Center,
                Halign = Gtk.Align.Start,
                MarginLeft = 2,
                Xalign = 0.5f,
                Yalign = 0.5f,
                MaxWidth = 60,
                CropText = true,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = EllipsizeMode.Middle,
                ContentText = _vm.ChannelName
            };

            // Keeps the header text following ChannelName after construction; the initializer only
            // sets the starting value.
            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.ChannelName, ChannelHeader_Updated));

            leftPanel.PackStart(_channelHeader, false, false, 0);
            _disposables.Add(_channelHeader);

            // configure _channelRange widget
            _channelRange = new FixedSizedTextBox
            {
                MarginLeft = 2,
                MaxWidth = 60,
                MaxHeight = 20
            };

            // The range text is split on spaces and laid out by the box using one of the templates
            // below.
            _channelRange.SplitStrings.Add(" ");
            // The templates give single-line and line-broken layouts for texts of one, two, four
            // and five space-separated parts; FixedSizedTextBox decides which one is used.
            _channelRange.Templates = new[]
            {
                "{0}",
                "{0} {1}",
                "{0}" + Environment.NewLine + "{1}",
                "{0} {1} {2} {3}",
                "{0} {1} {2}" + Environment.NewLine + "{3}",
                "{0} {1}" + Environment.NewLine + "{2}" + Environment.NewLine + "{3}",
                "{0} {1} {2} {3} {4}",
                "{0} {1} {2}" + Environment.NewLine + "{3} {4}",
                "{0}" + Environment.NewLine + "{1} {2}" + Environment.NewLine + "{3}" + Environment.NewLine + "{4}",
            };

            _disposables.Add(_channelRange);

            var panel = new VBox { WidthRequest = 60, HeightRequest = 20, Valign = Align.End, Halign = Align.Start };
            panel.PackEnd(_channelRange, false, false, 0);

            leftPanel.PackEnd(panel, false, false, 0);

            // Fills the middle panel once before any property subscription exists.
            UpdateLabels();

            return grid;
        }

        private void ChannelHeader_Updated(string channelHeader)
        {
            _channelHeader.ContentText = channelHeader;
        }

        void AttachToProperties()
        {
            // IsEnabled and CurrentRange are each subscribed twice: one handler rebuilds the range
            // text and the other rebuilds the status labels.
            _disposables.Add(_vm.AttachMethodUp(() => _vm.Color, ChannelColor_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.CurrentRange, ChannelRange_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, ChannelIsEnabled_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsEnabled, ChannelIsEnabledLabels_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.Coupling, ChannelCoupling_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsDataInverted, IsDataInverted_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsFilterEnabled, IsFilterEnabled_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsBwFilterEnabled, IsBwFilterEnabled_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsZeroOffsetActive, IsZeroOffsetActive_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.AnalogOffset, AnalogOffset_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.IsDeskewEnabled, IsDeskewEnabled_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.ProbeName, ProbeName_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.IsSoftwareProbeNameVisible, IsSoftwareProbeNameVisible_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.ProbeIsVelbebexConnect, ProbeIsVelbebexConnect_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.VelbebexConnectProbe, VelbebexConnectProbe_Updated));

            _disposables.Add(
                _vm.AttachMethodUp(() => _vm.IsPanelOpen, Panel_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsChannelAvailable, IsChannelAvailable_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.ChannelUnavailableStatus, IsChannelBlocked_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsResolutionVisible, IsResolutionVisible_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.ChannelResolution, ChannelResolution_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.FullyEnabled, ChannelFullyEnabled_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.CurrentRange, ChannelRangeLabels_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.BwValue, BwValue_Updated));

            _disposables.Add(_vm.AttachMethodUp(() => _vm.Highlight, Highlight_Updated));

        }

        /// <summary>
        /// Making the whole view insensitive is what lets the disabled-state CSS rules take effect
        /// on its children.
        /// </summary>
        private void ChannelFullyEnabled_Updated(bool value)
        {
            Sensitive = value;
        }

        /// <summary>
        /// An unavailable channel hides its range text, blocks clicks on the range button and,
        /// through UpdateLabels, packs no status labels.
        /// </summary>
        private void IsChannelAvailable_Updated(bool value)
        {
            if (value)
            {
                _channelRange.ShowAndEnableShowAll();
                _channelRange.ShowAll();
            }
            else
            {
                _channelRange.HideAndDisableShowAll();
            }
            _channelRangeButton.Sensitive = value;
            UpdateLabels();
            // The CSS reload is marshalled to the main thread, the same way a color change is.
            _svInvoker.InvokeOnMainThread(HandleThemeUpdate);
       }

        /// <summary>
        /// Static, so it is resolved once when the class is first used and shared by all instances.
        /// </summary>
        private static readonly ISynchronizer _svInvoker = VelbebexIoC.Default.Resolve<ISynchronizer>();

        private void UpdateHelpButton(bool option, ContextHelpButton helpButton)
        {
            if (option)
            {
                helpButton.ShowAndEnableShowAll();
            }
            else
            {
                helpButton.HideAndDisableShowAll();
            }
        }

        /// <summary>
        /// The status is a flag set and Soft is checked first, so when both bits are set only the
        /// soft icon shows; for example Soft|Hard shows the soft icon and hides the hard one.
        /// </summary>
        private void IsChannelBlocked_Updated(ChannelUnavailableStatus status)
        {
            var softBlocked = false;
            var hardBlocked = false;

            if ((status & ChannelUnavailableStatus.Soft) == ChannelUnavailableStatus.Soft)
            {
                softBlocked = true;
            }
            else if ((status & ChannelUnavailableStatus.Hard) == ChannelUnavailableStatus.Hard)
            {
                hardBlocked = true;
            }

            UpdateHelpButton(hardBlocked, _blockedHelpButton);
            UpdateHelpButton(softBlocked, _softBlockedHelpButton);
        }

        /// <summary>
        /// Checks user settings and displays the appropriate channel settings accordingly.
        /// Empties the current labels ready for new letters.
        /// </summary>
        void UpdateLabels()
        {
            // Removes the first child each pass until the panel is empty, so no label from the
            // previous build remains.
            while (_middlePanel.Children.Length > 0)
            {
                _middlePanel.Remove(_middlePanel.Children[0]);
            }

            _subLabels.Clear();
            // Coupling is always the first label; the optional labels after it follow a fixed
            // priority order.
            _subLabels.Add(CreateNewLabel(CouplingToString(_vm.Coupling), 40));

            if (_vm.ProbeIsVelbebexConnect)
            {
                _subLabels.Add(CreateNewLabel(PCProbeToString(_vm.VelbebexConnectProbe), 40));
            }

            if (_vm.IsSoftwareProbeNameVisible)
            {
                _subLabels.Add(CreateNewLabel(_vm.ProbeName, 40));
            }

            if (_vm.IsBwFilterEnabled)
                _subLabels.Add(CreateHighlightableLabel(_vm.BwValue));

            // The resolution text fills a localized template from the effective bits, the enhanced
            // bits and whether resolution enhancement is on.
            if (_vm.IsResolutionVisible)
            {
                var resolution = _vm.ChannelResolution;
                string channelResolutionTemplate = _localizer.GetString("Legacy.PerChannelPropertiesSmartView_X_Bits");
                string channelResolutionString = ChannelResolutionConverter.Convert(_vm.IsResEnhanceEnabled, resolution.EffectiveBits, resolution.EnhancedBits, channelResolutionTemplate);

                _subLabels.Add(CreateNewLabel(channelResolutionString));
            }

            if (_vm.IsFilterEnabled)
                _subLabels.Add(CreateNewLabel(_localizer.GetString("Channel.DSPActive")));

            // Compared against exactly 0.0f, so any nonzero offset, however small, adds a label.
            if (!_vm.AnalogOffset.Value.Equals(0.0f))
            {
                var stringRepresentation = _localizer.GetString(_vm.AnalogOffset.ToResourceString(3, false));
                // 40 is the width of the label 
                _subLabels.Add(CreateNewLabel(stringRepresentation, 40));
            }

            if (_vm.IsDeskewEnabled)
                _subLabels.Add(CreateNewLabel(_vm.DeskewSymbol));

            if (_vm.IsDataInverted)
                _subLabels.Add(CreateNewLabel(_localizer.GetString("Channel.DataInverted")));

            if (_vm.IsZeroOffsetActive)
                _subLabels.Add(CreateNewLabel(_localizer.GetString("Channel.Zero")));

            // All labels stay in _subLabels, but only the first four in priority order are packed;
            // for example with coupling, probe, bandwidth, resolution and DSP active, the DSP
            // label is left out.
            if (_vm.IsChannelAvailable)
            {
                for (var i = 0; i < _subLabels.Count && i < 4; i++)
                {
                    var label = _subLabels[i];
                    label.MarginRight = 2;
                    _middlePanel.PackStart(label, false, false, 0);
                }
            }

            // An empty event box is packed after the labels on every rebuild, even when no labels
            // were packed.
            _middlePanel.PackStart(new EventBox(), false, false, 0);
            ShowAll();
        }

        /// <summary>
        /// Returns string relevant to the coupling value enum
        /// </summary>
        private string CouplingToString(Coupling coupling)
        {
            string resourceName;
            // Known couplings map to choices 1 through 6; any other value falls back to choice 0.
            switch (coupling)
            {
                case Coupling.Ac:
                    resourceName = "Toolbars.ChannelCouplingChoice1Text";
                    break;
                case Coupling.Ac1M:
                    resourceName = "Toolbars.ChannelCouplingChoice2Text";
                    break;
                case Coupling.Dc50R:
                    resourceName = "Toolbars.ChannelCouplingChoice3Text";
                    break;
                case Coupling.Dc1M:
                    resourceName = "Toolbars.ChannelCouplingChoice4Text";
                    break;
                case Coupling.Dc10M:
                    resourceName = "Toolbars.ChannelCouplingChoice5Text";
                    break;
                case Coupling.Gnd:
                    resourceName = "Toolbars.ChannelCouplingChoice6Text";
                    break;
                default:
                    resourceName = "Toolbars.ChannelCouplingChoice0Text";
                    break;
            }
            return _localizer.GetString(resourceName);
        }

        /// <summary>
        /// Updates the range label based on the channel being enabled or disabled
        /// </summary>
        void CreateRangeString()
        {
            // When the channel is off, the fixed "Off" key is used; otherwise the key comes from
            // the current range formatted to three digits, and it is null when there is no range.
            var rangeResourceKey = _vm.IsEnabled ? _vm.CurrentRange?.ToResourceString(3, true) : "CommonTerms.Off";
            _channelRange.ContentText = _localizer.GetString(rangeResourceKey);
        }

        /// <summary>
        /// Created a new label with the relevant text
        /// </summary>
        private Label CreateNewLabel(string text, int? labelSize = null)
        {
            // Every status label gets the small-text class, whose hover and disabled rules come
            // from HandleThemeUpdate.
            var label = new Label(text)
            {
                Valign = Gtk.Align.Center,
                Halign = Gtk.Align.End,
                MarginTop = 1
            };
            _theme.ThemeWidget(label, "small_text_color", false);
            // Only labels given a width are shortened; labels created without one keep their full
            // text.
            if (labelSize.HasValue)
            {
                FitTextInLabelWidth(label, text, labelSize.Value);
            }
            return label;
        }

        /// <summary>
        /// Creates a new label with the relevant text, highlighted when the view model asks for it
        /// </summary>
        private Label CreateHighlightableLabel(string text, int? labelSize = null)
        {
            var label = new Label(text)
            {
                Valign = Gtk.Align.Center,
                Halign = Gtk.Align.End,
                MarginTop = 1
            };
            _theme.ThemeWidget(label, "small_text_color", false);

            // The highlight class is applied after the base class only while Highlight is true;
            // Highlight_Updated triggers a rebuild so the styling follows the flag.
            if (_vm.Highlight)
            {
                _theme.ThemeWidget(label, "small_text_color_highlight", false);
            }

            if (labelSize.HasValue)
            {
                FitTextInLabelWidth(label, text, labelSize.Value);
            }

            return label;
        }


        void HandleThemeUpdate()
        {
            // The channel color is written straight into the template, while the {{...}}
            // placeholders are filled in by the substitution engine and the theme provider.
            var tpl = @"
.cgv_channel_color,
.cgv_channel_color:hover {
  color: " + ColorExtensions.ToCssString(_vm.Color) + @";
}
.cgv_channel_color:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}

.small_text_color {
  color: {{UpDownGroupContainerEnabledForegroundColor}};
  border: none;
  font-size: {{$xsmallFont}};
}
.small_text_color:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}

.small_text_color:hover {
  color: {{UpDownGroupContainerHoverForegroundColor}};
}

.small_text_color_highlight {
  color: {{BandwidthHighlightColor}};
  border: none;
  font-size: {{$xsmallFont}};
}

.small_text_color_highlight:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}

.small_text_color_highlight:hover {
  color: {{BandwidthHighlightHoverColor}};
}
";

            var subst = new VariableSubstitutionEngine();
            // The disabled pseudo-class name differs by GTK version: the entry tied to 3.18 gives
            // "insensitive", and the entry with a null version gives "disabled".
            subst.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled"),
            });

            // The first call creates and registers the provider; later calls only reload the CSS,
            // so a single provider stays registered for disposal.
            if (_theme == null)
            {
                _theme = new ThemeCssProvider(tpl, subst);
                _disposables.Add(_theme);
            }
            else
            {
                _theme.LoadCss(tpl);
            }
        }

        public ThemedSlider ScrolledParentContainer
        {
            get { return _scrolledParentContainer; }
            set { _scrolledParentContainer = value; }
        }

        /// <summary>
        /// Returns the localized short name of a connected probe
        /// </summary>
        private string PCProbeToString(string probeName)
        {
            // Prepends Probe and appends ShortName
            String resourceName = $"Probes.DeviceProbe{probeName}ShortName";
            // For example a probe name "X" looks up "Probes.DeviceProbeXShortName".
            return _localizer.GetString(resourceName);
        }

        /// <summary>
        /// Shortens the label text until it fits in the given width
        /// </summary>
        private void FitTextInLabelWidth(Label label, string text, int maxWidth)
        {
            var fittedText = text;
            if (!string.IsNullOrEmpty(text))
            {
                // Measures the text in pixels with the label's own Pango layout and its
                // normal-state font, so the result matches what the label will draw.
                var layout = label.Layout;
                layout.SetMarkup(text);
                layout.FontDescription = label.StyleContext.GetFont(Gtk.StateFlags.Normal);
                layout.GetPixelSize(out var width, out var height);
                // Drops one trailing character per pass and measures again; for example with a 40
                // pixel limit, text measuring 52 pixels loses characters until it measures 40 or
                // less.
                while (width > maxWidth)
                {
                    fittedText = fittedText.Substring(0, fittedText.Length - 1);
                    layout.SetMarkup(fittedText);
                    layout.GetPixelSize(out width, out height);
                }
            }
            // The shortened text is set as plain text, even though it was measured as markup.
            label.Text = fittedText;
        }

        void ChannelColor_Updated(Velbebex.Common.Types.Drawing.Color color)
        {
            // Run through the synchronizer, so the CSS reload happens on the main thread whatever
            // thread raised the change.
            _svInvoker.InvokeOnMainThread(HandleThemeUpdate);
        }

        void ChannelRange_Updated(Range<EngineeringNumber> value)
        {
            CreateRangeString();
        }

        void ChannelIsEnabled_Updated(bool value)
        {
            CreateRangeString();
        }

        void ChannelIsEnabledLabels_Updated(bool value)
        {
            UpdateLabels();
        }

        void ChannelCoupling_Updated(Coupling value)
        {
            UpdateLabels();
        }

        void IsDataInverted_Updated(bool value)
        {
            UpdateLabels();
        }

        void IsFilterEnabled_Updated(bool value)
        {
            UpdateLabels();
        }

    private void IsBwFilterEnabled_Updated(bool value)
    {
      UpdateLabels();
    }

        void IsZeroOffsetActive_Updated(bool value)
        {
            UpdateLabels();
        }

        void AnalogOffset_Updated(EngineeringNumber value)
        {
            UpdateLabels();
        }

        void IsDeskewEnabled_Updated(bool value)
        {
            UpdateLabels();
        }

        void ProbeName_Updated(string value)
        {
            UpdateLabels();
        }

        void IsSoftwareProbeNameVisible_Updated(bool value)
        {
            UpdateLabels();
        }

        void ProbeIsVelbebexConnect_Updated(bool value)
        {
            UpdateLabels();
        }

        void VelbebexConnectProbe_Updated(string value)
        {
            UpdateLabels();
        }

        void Panel_Updated(bool value)
        {
            // Reads IsPanelOpen from the view model instead of the passed value, so the button
            // state always reflects the view model's current flag.
            _upDownGroup.SetSelectedState(_vm.IsPanelOpen);
        }

        void IsResolutionVisible_Updated(bool value)
        {
            UpdateLabels();
        }

        void ChannelResolution_Updated(ChannelResolution value)
        {
            UpdateLabels();
        }

        void ChannelRangeLabels_Updated(Range<EngineeringNumber> range)
        {
            UpdateLabels();
        }

        void BwValue_Updated(string value)
        {
            UpdateLabels();
        }

        void Highlight_Updated(bool value)
        {
            UpdateLabels();
        }

        void ChannelRangeButtonRelease(object o, ButtonReleaseEventArgs args)
        {
            // Only the primary button (1) opens the panel; other buttons are ignored.
            if (args.Event.Button != 1)
            {
                return;
            }

            _vm.ShowPanel.Execute(null);
        }

        void ChannelRangeButtonExpose(object o, EnterNotifyEventArgs e)
        {
            // The pointer is over the event box rather than the labels, so the labels are set to
            // Prelight by hand to trigger their :hover CSS rules.
            SetLabelsStyleContextState(Gtk.StateFlags.Prelight);
        }

        void ChannelRangeButtonLeave(object o, LeaveNotifyEventArgs e)
        {
            SetLabelsStyleContextState(Gtk.StateFlags.Normal);
        }

        private void SetLabelsStyleContextState(Gtk.StateFlags state)
        {
            foreach (var label in _subLabels)
            {
                label.StyleContext.State = state;
            }
        }

        /// <summary>
        /// Event handlers are detached before the disposables are released, so the range button
        /// cannot call into this view while its parts are being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _channelRangeButton.ButtonReleaseEvent -= ChannelRangeButtonRelease;
                _channelRangeButton.EnterNotifyEvent -= ChannelRangeButtonExpose;
                _channelRangeButton.LeaveNotifyEvent -= ChannelRangeButtonLeave;

                // Releases the property subscriptions, the culture subscription, the theme
                // provider and the child controls registered during construction.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
