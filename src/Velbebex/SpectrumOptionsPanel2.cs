/*
 * Lays out four caption-and-value label rows in a caller's Gtk.Table and implements
 * ISpectrumOptionsView by updating the value texts. The constructor reads the captions from the
 * SpectrumStrings resources, attaches each caption in column 0 and its value label across columns
 * 1 to 3, and advances the caller's row counter past the four rows. Each setter writes its value
 * text and then copies the stored Visible flag onto that row's caption and value label. Visible
 * must therefore be set before the setters for a change to appear, because setting it alone
 * touches no widget.
 */
using Velbebex.Common.Dal.AppSettings;
using Velbebex.ErrorReporting;
using Velbebex.Common.Controls;
using Velbebex.MVVM.GTK;
using Velbebex.WaveformEvents.ViewModel;
using Velbebex.Common;
using Velbebex.GarraRio.dal;
using Gtk;
using Velbebex.WaveformEvents.Model;
using Velbebex.Common.Dal;
using Velbebex.GarraRio;
using System.Resources;

namespace Velbebex
{
	internal class SpectrumOptionsPanel2 : ISpectrumOptionsView
	{
		/// <summary>
		/// Fields ending in Tex hold the column-0 captions; the others hold the value labels that
		/// the setters write.
		/// </summary>
		private Label winlblTex;
		private Label winLbl;
		private Label numBinsLblTex;
		private Label numBinsLbl;
		private Label binWidthLblTex;
		private Label binWidthLbl;
		private Label timeGateLblTex;
		private Label timeGateLbl;
		private bool _visible;

		/// <summary>
		/// currentRow is passed by ref and grows by four, so 2 in leaves rows 2 to 5 filled and
		/// returns 6.
		/// </summary>
		public SpectrumOptionsPanel2(Table table, ref uint currentRow)
		{
			Gtk.Label fftWindowUnitLabel;
			Gtk.Label numBinsUnitLabel;
			Gtk.Label binWidthUnitLabel;
			Gtk.Label timeGateUnitLabel;
			
			// win, numBinsUnitLabel, binWidthUnitLabel and timeGateUnitLabel start empty and
			// become the value labels, while fftWindowUnitLabel, numBinsUnitLab, binWidthUnitLab
			// and label receive the resource captions.
			var win = new Label();
			numBinsUnitLabel =  new Gtk.Label();
			binWidthUnitLabel = new Gtk.Label();
			timeGateUnitLabel = new Gtk.Label();
			ResourceManager resources ;
			resources = new ResourceManager(typeof(SpectrumStrings)) ;
			
			fftWindowUnitLabel = new Label(resources.GetString("lbGateTime.Text"));
			fftWindowUnitLabel.SetLabelStyle();
			Label numBinsUnitLab = new Label(resources.GetString("lbBins.Text"));
			numBinsUnitLab.SetLabelStyle();
			Label binWidthUnitLab = new Label(resources.GetString("lbSignalPerUnit.Text"));
			binWidthUnitLab.SetLabelStyle();
			Label label = new Label(resources.GetString("lbSignalPerUnit.Text"));
			label.SetLabelStyle();

			// Every caption has already been copied into its label, so freeing the manager's
			// resource sets here does not clear any text.
			resources.ReleaseAllResources() ;

			// Every row uses the same layout: the caption spans column 0 to 1, and the
			// left-aligned, vertically centred value label spans columns 1 to 3, with Fill and 3
			// pixels of padding on both.
			table.Attach(fftWindowUnitLabel, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			win.SetAlignment(0.0f, 0.5f);
			table.Attach(win, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;

			table.Attach(numBinsUnitLab, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			numBinsUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(numBinsUnitLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;

			table.Attach(binWidthUnitLab, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			binWidthUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(binWidthUnitLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;

			table.Attach(label, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			timeGateUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(timeGateUnitLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow = (uint) (currentRow + 1);
			
			//Set result to UI
			this.winlblTex = fftWindowUnitLabel;
			this.winLbl = win;
			this.numBinsLblTex = numBinsUnitLab;
			this.numBinsLbl = numBinsUnitLabel;
			this.binWidthLblTex = binWidthUnitLab;
			this.binWidthLbl =  binWidthUnitLabel;
			this.timeGateLblTex = label;
			this.timeGateLbl = timeGateUnitLabel;

		}


		/// <summary>
		/// The row's visibility follows the Visible flag as it stands when this method runs, not
		/// when Visible was last set.
		/// </summary>
		public void SetWindowFunction(string window)
		{
			// The text is reassigned only when it differs, so repeated identical updates leave the
			// label alone.
			if (winLbl.Text != window)
			{
				winLbl.Text = window;
			}

			winlblTex.Visible = Visible;
			winLbl.Visible = Visible;
		}

		/// <summary>
		/// Same pattern as SetWindowFunction: update the text if it changed, then show or hide the
		/// bins row from the current flag.
		/// </summary>
		public void SetNumBins(string numBins)
		{
			if (numBinsLbl.Text != numBins)
			{
				numBinsLbl.Text = numBins;
			}
			var visible = Visible;
			numBinsLblTex.Visible = visible;
			numBinsLbl.Visible = Visible;
		}

		public void SetBinWidth(string binWidth)
		{
			if (binWidthLbl.Text != binWidth)
			{
				binWidthLbl.Text = binWidth;
			}

			binWidthLblTex.Visible = Visible;
			binWidthLbl.Visible = Visible;
		}

		/// <summary>
		/// Shows or hides both time-gate labels according to the current flag, after updating the
		/// text.
		/// </summary>
		public void SetTimeGate(string timeGate)
		{
			if (timeGateLbl.Text != timeGate)
			{
				timeGateLbl.Text = timeGate;
			}
			var visible = Visible;
			timeGateLblTex.Visible = visible;
			timeGateLbl.Visible = Visible;
		}

		/// <summary>
		/// Only stores the flag; the labels pick it up the next time one of the setters runs.
		/// </summary>
		public bool Visible
        {
			get
            {
                return _visible;
            }
			set
            {
                _visible = value;
            }
        }
	}
}
