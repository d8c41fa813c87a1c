/*
 * Builds a grid of software filter toggle buttons, three per row, one for each filter in the view
 * model, with captions looked up through the localizer. Each button is given the same sibling
 * list, and each new button is appended to that list after it is created.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;

namespace GarraRioViews;

internal sealed class SoftwareFilterSelectionView : Grid {
    private readonly List<UnitSourceToggleButton> siblingButtons = [];
    private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
    private readonly CompositeDisposable disposables = [];

    public SoftwareFilterSelectionView(Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options.SoftwareFilterSelectionOptionViewModel viewModel) {
        ColumnHomogeneous = true;
        // The last setting wins: columns are not forced to equal width, while rows share an equal
        // height.
        ColumnHomogeneous = false;
        RowHomogeneous = true;
        var i = 0;
        foreach (var item1 in viewModel.SoftwareFilters) {
            const int maxColumns = 3;
            var viewModelName = GetResourceKey(item1.SoftwareFilterAsText);
            var text = (string)localizer.GetObject(viewModelName);
            var item = viewLocator.CreateView(item1.GetType(), item1, text, siblingButtons) as UnitSourceToggleButton;
            disposables.Add(item);
            item!.MarginRight = 4;
            // Maps the index to a cell; for example, the fifth item (i = 4) lands at column 4 % 3
            // = 1, row 4 / 3 = 1.
            Attach(item, i % maxColumns, i / maxColumns, 1, 1);
            siblingButtons.Add(item);
            i++;
        }
    }

    /// <summary>
    /// Maps a filter's text to a localization key. Only "None" and "LowPass" have keys; any other
    /// text returns string.Empty.
    /// </summary>
    private string GetResourceKey(string text) {
        var resourcePrefix = string.Empty;
        var viewModelName = text;
        switch (viewModelName) {
            case "None":
                resourcePrefix = "Probes.SoftwareFilterNone";
                break;
            case "LowPass":
                resourcePrefix = "Probes.SoftwareFilterLowPass";
                break;
        }
        return resourcePrefix;
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            disposables.Dispose();
        }
        base.Dispose(disposing);
    }
}
