/*
 * Holds the default size shared by views, 408 by 470.
 */
using Velbebex.Common.Types.Drawing;

#nullable enable
namespace GarraRioViews;

internal static class LayoutConstants
{
  internal static Size DefaultSize => new Size(408, 470);
}
