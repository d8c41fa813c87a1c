/*
 * Lays out two name-and-value rows, one per port, in a caller's table and lets callers update the
 * texts of each row. Unlike the other panels, both columns start blank, and the name text is
 * supplied with each update. The Visible flag drives label sensitivity rather than showing or
 * hiding the labels.
 */
using System;
using Gtk;

namespace Velbebex
{
	internal class PortStatsPanel : PortStatsBase
	{
		private Label nameLabel0 = null;
		private Label valueLabel0 = null;
		private Label nameLabel1 = null;
		private Label valueLabel1 = null;
		private bool visible;

		/// <summary>
		/// Fills rows row and row+1 and leaves row two higher, e.g. 0 becomes 2.
		/// </summary>
		public PortStatsPanel(Gtk.Table table, ref uint row)
			: base()
		{
			nameLabel0 = new Label();
			valueLabel0 = new Label();
			nameLabel1 = new Label();
			valueLabel1 = new Label();
			LabelStyler.vy(nameLabel0, Constants.cbx(64), Constants.cbx(41));
			LabelStyler.vy(nameLabel1, Constants.cbx(64), Constants.cbx(41));

			table.Attach(nameLabel0, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			valueLabel0.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(valueLabel0, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			// Only the first port's name label gets this alignment; the second keeps what
			// LabelStyler.vy and the Label defaults give it.
			nameLabel0.SetAlignment(Constants.ckk(0), Constants.ckk(1));

			row += 1;

			table.Attach(nameLabel1, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			valueLabel1.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(valueLabel1, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
		}

		public void SetPort0Stats(String channels, String threshold)
		{
			// Each text is compared first, so an unchanged value is not assigned again.
			if (nameLabel0.Text != channels) { nameLabel0.Text = channels; }
			if (valueLabel0.Text != threshold) { valueLabel0.Text = threshold; }
		}

		public void SetPort1Stats(String channels, String threshold)
		{
			if (nameLabel1.Text != channels) { nameLabel1.Text = channels; }
			if (valueLabel1.Text != threshold) { valueLabel1.Text = threshold; }
		}

		public Boolean Visible
		{
			// The labels stay shown: setting false makes all four insensitive, which GTK draws
			// greyed out, and the getter returns the stored flag.
			set
			{
				visible = value;
				nameLabel1.Sensitive = value;
				valueLabel1.Sensitive = value;
				nameLabel0.Sensitive = value;
				valueLabel0.Sensitive = value;
			}
			get { return visible; }
		}
	}
}
