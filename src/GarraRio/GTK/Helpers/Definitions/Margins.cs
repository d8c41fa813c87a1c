/*
 * Shared spacing constants for GTK layouts, covering both general sizes and margins for specific
 * panels.
 */
namespace GarraRio.GTK.Helpers.Definitions
{
	public static class Margins
	{
		/// <summary>
		/// Because these are const, their values are copied into calling code at compile time, so
		/// changing one means rebuilding the code that uses it.
		/// </summary>
		public const int Normal = 5;
		public const int Large = 10;
		public const int ExtraLarge = 15;
		public const int TabbedLightBoxLeft = 7;
		public const int HorizontalControlGap = 16;
		public const int OptionsPanelLeftMargin = 9;
		public const int OptionsPanelRightMargin = 9;
		public const int AutoCompleteListBoxLeftRightMargin = 9;
		public const int VehicleDetailsLightBoxLeftRightMargin = 9;
		public const int SaveLightBoxLateralMargins = 9;
	}
}
