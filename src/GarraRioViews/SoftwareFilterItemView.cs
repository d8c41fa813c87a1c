/*
 * Toggle button for one software filter choice, 84 by 22 in size, that starts in the item view
 * model's selected state and shares a sibling list with the other filter buttons.
 */
using System.Collections.Generic;
using Gtk;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;

namespace GarraRioViews;

internal sealed class SoftwareFilterItemView : UnitSourceToggleButton {
    private readonly SoftwareFilterSelectionItemViewModel viewModel;

    public SoftwareFilterItemView(SoftwareFilterSelectionItemViewModel viewModel, string text, List<UnitSourceToggleButton> siblings) : base(text, 84, 22, PanelKind.Quaternary, siblings, viewModel.IsSelected) {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// The base press handling runs first, then the view model's select command is executed with a
    /// null parameter.
    /// </summary>
    protected override void OnPressed() {
        base.OnPressed();
        viewModel.SelectSoftwareFilterCommand.Execute(null);
    }
}
