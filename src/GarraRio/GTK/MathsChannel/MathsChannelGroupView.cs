/*
 * Shows one maths channel group as a bordered row holding a themed icon and a name label, all
 * driven by a MathsChannelGroupViewModel. The constructor first builds the widgets, then
 * subscribes to the view model's Colour and VirtualChannelName so that changes update the icon and
 * the label, and only after that calls Invalidate on the view model. Releasing the requested mouse
 * button runs the view model's ShowPanel command. The subscriptions and the CSS provider share one
 * CompositeDisposable, which Dispose releases.
 */
using System.Collections.Generic;
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using System.Reactive.Disposables;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using System.Linq.Expressions;
using GarraRioViews;

namespace GarraRio.GTK.MathsChannel;

public class MathsChannelGroupView : EventBox
{
    public int ChannelIndex => _viewModel.ChannelIndex;
    /// <summary>
    /// GTK button number that OnButtonReleaseEvent reacts to, where 1 is the primary button.
    /// </summary>
    private int _requestedMouseButton = 1;

    private readonly MathsChannelGroupViewModel _viewModel;
    private readonly CompositeDisposable _subscriptions;
    private FixedSizedTextBox _nameLabel;
    private VariableSubstitutionEngine _themeSubstitutionEngine;
    private ThemeCssProvider _cssProvider;
    private ThemedImage _icon;

    public MathsChannelGroupView(MathsChannelGroupViewModel viewModel)
    {
        _viewModel = viewModel;
        _subscriptions = new CompositeDisposable();

        // Must run before _SetupSubscriptions, because the change handlers write to _icon and
        // _nameLabel, which are created here.
        _InitializeComponent();
        _SetupSubscriptions();

        viewModel.Invalidate();
    }

    /// <summary>
    /// The label width is NormalWidth - 4 minus the 20 px icon and the two 10 px margins, so a
    /// NormalWidth of 200 gives 156. _UpdateStyle must run before the ThemeWidget calls, because it
    /// is what creates _cssProvider.
    /// </summary>
    private void _InitializeComponent()
    {
        this.Margin = 0;
        WidthRequest = UpDownGroupDimensions.NormalWidth;

        const int left_margin = 10;
        const int right_margin = 10;

        var head = new HBox() { HeightRequest = UpDownGroupDimensions.SmallHeight };
        head.Margin = 0;

        _icon = new ThemedImage(_viewModel.IconResourceId, false, 20, 20) { MarginLeft = left_margin };

        var width = UpDownGroupDimensions.NormalWidth - 5 + 1 - (left_margin + 20 + right_margin);

        _nameLabel = new FixedSizedTextBox()
        {
            Valign = Align.Center,
            Halign = Align.Center,
            Hexpand = false,
            Vexpand = false,
            WidthRequest = width,
            MarginRight = right_margin,
            Ellipsize = Pango.EllipsizeMode.Middle,
            CropText = true,
            MaxWidth = width, // Small double borders were giving ~1px of room at the end
            MaxFontSize = FontSizeVariables.MediumFontSize
        };

        head.PackStart(_icon, false, false, 0);
        head.PackEnd(_nameLabel, false, false, 0);

        Add(head);

        _UpdateStyle();
        _cssProvider.ThemeWidget(_nameLabel, "velbebex_normal_font_size", false);
        _cssProvider.ThemeWidget(this, new[] { "bordered_box" }, false);
        _subscriptions.Add(_cssProvider);

        ShowAll();
    }

    private void _UpdateStyle()
    {
        if (_themeSubstitutionEngine == null)
            _themeSubstitutionEngine = new VariableSubstitutionEngine();

        // Gives the disabled template variable a GTK-version-dependent value, with one mapping
        // tied to GTK 3.18 and a versionless fallback.
        _themeSubstitutionEngine.Define("disabled", new List<VariableMapping>
        {
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        });


        const string themeTemplate = @"
.crv_normal_text {
  font-size: {{$largeFont}};
  font-stretch: ultra-condensed;
}
.crv_large_text {
  font-size: {{$largeFont}};
  font-stretch: ultra-condensed;
}

.bordered_box {
  border-style: solid;
  border-width: 1px;
  border-color: {{UpDownGroupEnabledBorderColor}};
  color: {{UpDownGroupContainerEnabledForegroundColor}};
  border-radius: {{$largeCornerRadius}};
  background-image: none;
  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};
}
";

        // The first call creates the provider. Later calls reload the template into the same
        // instance, so the provider registered in _subscriptions stays the live one.
        if (_cssProvider == null)
        {
            _cssProvider = new ThemeCssProvider(themeTemplate, _themeSubstitutionEngine);
        }
        else
        {
            _cssProvider.LoadCss(themeTemplate);
        }
    }

    private void _SetupSubscriptions()
    {
        _subscriptions.Add(_viewModel.AttachMethodUp(() => _viewModel.Colour, OnColourChanged));
        _subscriptions.Add(_viewModel.AttachMethodUp(() => _viewModel.VirtualChannelName, OnNameChanged));
    }

    protected override bool OnButtonReleaseEvent(EventButton evnt)
    {
        // Returning false leaves other buttons' releases unhandled so they can propagate, and true
        // marks the matching release as consumed.
        if (evnt.Button != (ulong)_requestedMouseButton) return false;
        _viewModel.ShowPanel.Execute(null);
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the view-model subscriptions and the CSS provider together.
            _subscriptions.Dispose();
        }

        base.Dispose(disposing);
    }

    private void OnColourChanged(Velbebex.Common.Types.Drawing.Color color)
    {
        _icon.PredeterminedColor = color;
    }

    private void OnNameChanged(string name)
    {
        _nameLabel.ContentText = name;
    }
}
