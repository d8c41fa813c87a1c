/*
 * Shows a placeholder tab holding one wrapping, left-justified label whose text is localized from
 * "Probes.RangesComingSoon". The label is styled by a theme provider built from an inline CSS
 * template and a variable substitution engine. The wrapper, the localization binding and the
 * provider are released together in Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.ChannelOptions.Probes.ValidatingTabs.Ranges;

public class ProbeRangesView : VBox {
    private readonly ProbeRangesViewModel viewModel;

    /// <summary>
    /// CSS template for the label class. The double-brace names are placeholders, handed to
    /// ThemeCssProvider together with the substitution engine.
    /// </summary>
    private const string csstext = """

                                   .label {
                                     color: {{MainWindowForegroundColor}};
                                     font-size: {{$largeFont}};
                                   }
                                   """;

    private Label lblComingSoonText;
    private readonly CompositeDisposable disposables = [];

    public ProbeRangesView(ProbeRangesViewModel viewModel) {
        this.viewModel = viewModel;
        BuildInterface();
        BindInterface();
        this.viewModel.Invalidate();
    }

    private void BuildInterface() {
        lblComingSoonText = new Label() {
            Justify = Justification.Left,
            Wrap = true,
        };
        var wrapper = new FixedBox(true, false) {
            MarginTop = 10,
            MarginLeft = 10,
            MarginRight = 10,
            Valign = Align.Start,
            Halign = Align.Fill,
            Vexpand = true,
            Hexpand = true,
        };
        disposables.Add(wrapper);
        wrapper.Add(lblComingSoonText);
        Add(wrapper);
        disposables.Add(lblComingSoonText.Localize("Probes.RangesComingSoon"));
    }

    private void BindInterface() {
        var variableSubstitutionEngine = new VariableSubstitutionEngine();
        // Gives the variable disabled two mappings: one tied to GTK 3.18 with the value
        // insensitive, and one with no version and the value disabled.
        variableSubstitutionEngine.Define("disabled", [
            new VariableMapping(new GtkVersion(3, 18), "insensitive"),
            new VariableMapping(null, "disabled")
        ]);
        var themedCssProvider = new ThemeCssProvider(csstext, variableSubstitutionEngine);
        // Applies the CSS to the label under the label class, which matches the .label selector in
        // the template.
        themedCssProvider.ThemeWidget(lblComingSoonText, ["label"]);
        disposables.Add(themedCssProvider);
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
