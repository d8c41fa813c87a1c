/*
 * Turns the generic auto-complete list box into a preset picker for channel labels by passing a
 * fixed localization key, flags, a number and an icon name to the base constructor; it adds no
 * behaviour of its own.
 */
using Velbebex.ViewModels.ChannelOptions;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
  /// <summary>
  ///   Auto-complete list box for choosing a channel label preset.
  /// </summary>
  internal sealed class ChannelPresetListBox : AutoCompleteListBox
  {
    #region Constructors

    public ChannelPresetListBox(ChannelLabelsAutoCompleteListBoxViewModel viewModel)
      : base(viewModel, "ChannelLabels.ChannelPresetComboBox_Select_Label", true, true, true, true, 360, _iconName)
    {
    }

    #endregion Constructors

    #region Members

    /// <summary>
    /// A static icon resource key, so it can be passed to the base constructor before any instance
    /// exists.
    /// </summary>
    private static string _iconName = "IconsImages.MeasurementsCog_64x64";

    #endregion Members
  }
}
