/*
 * Sends tooltip text and display requests to the main window widget's own tooltip, and accepts
 * locations and offsets without moving anything.
 */
using System.Drawing;
using Gtk;

namespace Velbebex
{
	internal sealed class TooltipAdapter : ITooltip
	{

		#region Initialisation

		public Point Location
		{
			set { }
		}

		public string Text
		{
			set
			{
				(UserControlProvider.MainForm.MainWindowControl as Gtk.Widget).TooltipText = value;
			}
		}

		public bool Visible
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Show and hide methods

		/// <summary>
		/// Asks GTK to query and show the main window's tooltip again.
		/// </summary>
		public void Show()
		{
			(UserControlProvider.MainForm.MainWindowControl as Gtk.Widget).TriggerTooltipQuery();
		}

		public void Hide()
		{
		}

		#endregion

		#region Calculate offset
		/// <summary>
		/// Returns pos unchanged, ignoring bounds.
		/// </summary>
		public Point CalculateOffset(Point pos, Rectangle bounds)
		{
			return pos;
		}
		#endregion
	}
}
