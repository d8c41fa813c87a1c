/*
 * Declares the More Tools entries as thin sealed subclasses of OptionsToolPanelBase. Each one
 * passes its view model, a label resource id and an icon resource id to the base constructor. Icon
 * ids follow the form "IconsImages.MoreTools_<Tool>_alpha_216x136", and most label ids follow
 * "Toolbars.<Tool>.Label".
 */
using System.Reactive.Subjects;
using GarraRio.GTK.Controls.OptionPanelButton;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;

namespace GarraRioViews
{
#nullable enable
  internal sealed class SerialDecodingTool : OptionsToolPanelBase
  {
    public SerialDecodingTool(SerialDecodingToolViewModel viewModel)
      : base(viewModel, "Toolbars.SerialDecoding.Label", "IconsImages.MoreTools_SerialDecoding_alpha_216x136")
    {
    }
  }
  internal sealed class SettingsTool : OptionsToolPanelBase
  {
    public SettingsTool(SettingsToolViewModel viewModel)
      : base(viewModel, "Toolbars.Settings.Label", "IconsImages.MoreTools_Settings_alpha_216x136")
    {
    }
  }
  internal sealed class SetupWizardTool : OptionsToolPanelBase
  {
    public SetupWizardTool(SetupWizardToolViewModel viewModel)
      : base(viewModel, "Toolbars.SetupWizard.Label", "IconsImages.MoreTools_SetupWizard_alpha_216x136")
    {
    }
  }
  internal sealed class VehicleDetailsTool : OptionsToolPanelBase
  {
    /// <summary>
    /// Unlike most entries, this one and ViewportsTool accept any MoreToolsViewModelBase rather
    /// than a dedicated view model type. Its label id comes from the VehicleDetails group instead
    /// of Toolbars.
    /// </summary>
    public VehicleDetailsTool(MoreToolsViewModelBase viewModel)
      : base(viewModel, "VehicleDetails.VehicleDetails", "IconsImages.MoreTools_VehicleDetails_alpha_216x136")
    {
    }
  }
  internal sealed class ViewportsTool : OptionsToolPanelBase
  {
    public ViewportsTool(MoreToolsViewModelBase viewModel)
      : base(viewModel, "Toolbars.Viewports.Label", "IconsImages.MoreTools_Viewports_alpha_216x136")
    {
    }
  }
  internal sealed class WaveformLibraryTool : OptionsToolPanelBase
  {
    public WaveformLibraryTool(WaveformLibraryToolViewModel viewModel)
      : base(viewModel, "Toolbars.WaveformLibrary.Label", "IconsImages.MoreTools_WaveformLibrary_alpha_216x136")
    {
    }
  }
  internal sealed class WaveformManagerTool : OptionsToolPanelBase
  {
    public WaveformManagerTool(WaveformManagerToolViewModel viewModel)
      : base(viewModel, "Toolbars.WaveformManager.Label", "IconsImages.MoreTools_WaveformManager_alpha_216x136")
    {
      // This is the only entry here that changes BetaIconVisible, turning it off after the base
      // constructor has run.
      this.BetaIconVisible = false;
    }
  }
}
