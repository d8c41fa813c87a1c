/*
 * Builds the status block of a caller's table, with captions from StatusResources and value labels
 * beside or below them. It then offers setters for capture date and time, capture rate, the alarm
 * flag, the saved-file application version and the device variant and serial. The constructor must
 * run first, since every setter writes to labels it creates. Several setters show or hide labels
 * according to whether their input is empty, independently of the Visible flag, which is only
 * stored.
 */
using System;
using System.Resources;
using Gtk;

namespace Velbebex
{
	internal class StatusPanel : StatusBase
	{
		private Label Label0 = null;
		private Label Label2 = null;
		private Label captureRateValueLabel = null;
		private Label fileVersionLabel = null;
		private Label variantValueLabel = null;
		private Label serialValueLabel = null;
		private Label captureRateLabel = null;
		private Label alarmsLabel = null;
		private Label variantLabel = null;
		private bool visible;

		/// <summary>
		/// Uses eight table rows: date, time and capture rate with caption and value, alarms and
		/// variant as captions only, then version, variant value and serial each spanning both
		/// columns; row 0 goes in and 8 comes out.
		/// </summary>
		public StatusPanel(Gtk.Table table, ref uint row)
			: base()
		{
			Label0 = new Label();
			Label2 = new Label();
			captureRateValueLabel = new Label();
			fileVersionLabel = new Label();
			variantValueLabel = new Label();
			serialValueLabel = new Label();
			ResourceManager resources = new ResourceManager(typeof(StatusResources));

			Label dateLabel = new Label(resources.GetString("CAPTURE_DATE"));
			LabelStyler.vy(dateLabel, Constants.cbx(64), Constants.cbx(41));
			Label timeLabel = new Label(resources.GetString("CAPTURE_TIME"));
			LabelStyler.vy(timeLabel, Constants.cbx(64), Constants.cbx(41));
			captureRateLabel = new Label(resources.GetString("FILE_DATE_LABEL"));
			LabelStyler.vy(captureRateLabel, Constants.cbx(64), Constants.cbx(41));
			alarmsLabel = new Label(resources.GetString("FILE_TIME_LABEL"));
			LabelStyler.vy(alarmsLabel, Constants.cbx(64), Constants.cbx(41));
			variantLabel = new Label(resources.GetString("FILE_RECEIVER_PRODUCT_VARIANT_LABEL"));
			LabelStyler.vy(variantLabel, Constants.cbx(64), Constants.cbx(41));
			// Released once all five captions have been read, since the attach calls below need
			// only the labels.
			resources.ReleaseAllResources();

			table.Attach(dateLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			Label0.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(Label0, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			table.Attach(timeLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			Label2.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(Label2, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			table.Attach(captureRateLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			captureRateValueLabel.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(captureRateValueLabel, 1, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			table.Attach(alarmsLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			table.Attach(variantLabel, 0, 1, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			// Attached across columns 0 to 2, so this text is not confined to the value column.
			fileVersionLabel.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(fileVersionLabel, 0, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			row += 1;

			variantValueLabel.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(variantValueLabel, 0, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);

			row += 1;
			serialValueLabel.SetAlignment(Constants.ckk(2), Constants.ckk(1));
			table.Attach(serialValueLabel, 0, 2, row, row + 1, Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, 2, 2);
			row += 1;
		}

		public void SetDateStamp(string dateStamp)
		{
			if (Label0.Text != dateStamp) { Label0.Text = dateStamp; }
		}
		public void SetTimeStamp(string timeStamp)
		{
			if (Label2.Text != timeStamp) { Label2.Text = timeStamp; }
		}

		#region public properties
		public bool Visible
		{
			set
			{
				// Only stored; no label is shown or hidden here.
				visible = value;
			}
			get
			{
				return visible;
			}
		}
		#endregion

		public void SetSavedFileDeviceId(String variant, String serial)
		{
			// Only variant decides visibility: SetSavedFileDeviceId(null, "123") hides the serial
			// too and leaves both value labels holding their previous text.
			bool bVariantEmpty = String.IsNullOrEmpty(variant);
			serialValueLabel.Visible = !bVariantEmpty;
			variantValueLabel.Visible = !bVariantEmpty;
			variantLabel.Visible = !bVariantEmpty;

			if (!bVariantEmpty)
			{
				variantValueLabel.Text = variant;
				serialValueLabel.Text = serial;
			}
		}

		public void SetAlarmsEnabled(bool alarmsEnabled)
		{
			// Shows or hides only the caption, because this row has no value label.
			if (alarmsLabel.Visible != alarmsEnabled) { alarmsLabel.Visible = alarmsEnabled; }
		}

		public void UpdateCaptureRate(bool visible, float cps)
		{
			if (visible)
			{
				// "N3" formats with the current culture, three decimals and group separators, so
				// 1234.5 becomes "1,234.500" under en-US; while hidden, the text is not refreshed.
				captureRateValueLabel.Text = cps.ToString("N3");
			}
			// Both labels are switched together, keyed on the caption, so they stay in step only
			// while nothing else changes one of them.
			if (captureRateLabel.Visible != visible)
			{
				captureRateLabel.Visible = visible;
				captureRateValueLabel.Visible = visible;
			}
		}

		public void SetFileApplicationVersion(System.String version)
		{
			// An empty or null version hides the row, and the text is still assigned afterwards.
			fileVersionLabel.Visible = !String.IsNullOrEmpty(version);
			if (fileVersionLabel.Text != version) { fileVersionLabel.Text = version; }
		}
	}
}
