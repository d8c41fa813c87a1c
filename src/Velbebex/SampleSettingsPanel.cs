/*
 * Builds four caption-and-value rows of labels in a caller's Gtk.Table, then updates the value
 * texts through setter methods. The constructor reads the captions from the SampleStrings
 * resources, attaches each caption in column 0 and its value label across columns 1 to 3, and
 * advances the caller's row counter one step per row so that further rows can follow below. The
 * value labels and the resolution caption are kept in fields. Later calls change only those, and
 * the resolution row is the only one that can be shown or hidden.
 */
using System.Text;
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
	internal class SampleSettingsPanel : SamplePanelBase
	{
		private Label sampleIntervallbl;
		private Label sampleRatelbl;
		private Label samplesLbl;
		/// <summary>
		/// Caption of the resolution row, kept so that SetResolution and HideResolution can toggle
		/// it together with its value label.
		/// </summary>
		private Label resolutionLblTex;
		private Label resolutionlbl;
		/// <summary>
		/// Only the Visible property reads or writes this flag; changing it neither shows nor hides
		/// any label here.
		/// </summary>
		private bool _visible;

		/// <summary>
		/// currentRow is passed by ref: on entry it is the first free table row, and on return it
		/// is the next free row after the four rows attached here, so 5 in fills rows 5 to 8 and
		/// gives 9 back.
		/// </summary>
		public SampleSettingsPanel(Table table, ref uint currentRow)
		{
			Label sampleIntervalUnitLabel, sampleRateUnitLabel, numSamplesUnitLabel, resolutionUnitLabel;
			Label sampleIntervalLabel, sampleRateLabel, numSamplesLabel, resolutionLabel;
			
			sampleIntervalLabel = new Label() ;
			sampleRateLabel = new Label() ;
			numSamplesLabel = new Label() ;
			resolutionLabel = new Label() ;
			ResourceManager resources;
			resources = new ResourceManager(typeof(SampleStrings)) ;
			sampleIntervalUnitLabel = new Label(resources.GetString("lbTimeUnit.Text"));
			sampleIntervalUnitLabel.SetLabelStyle();
			sampleRateUnitLabel = new Label(resources.GetString("lbSampleFreqUnit.Text"));
			sampleRateUnitLabel.SetLabelStyle();
			numSamplesUnitLabel = new Label(resources.GetString("lbSamples.Text"));
			numSamplesUnitLabel.SetLabelStyle();
			resolutionUnitLabel = new Label(resources.GetString("lbBits.Text"));
			resolutionUnitLabel.SetLabelStyle();
			// Called only after every caption string has been read into its label, so the labels
			// keep their text while the manager drops its cached resource sets.
			resources.ReleaseAllResources() ;

			// Each row puts the caption in column 0 and the value label across columns 1 to 3,
			// both with Fill and 3 pixels of padding; the value label is left-aligned and
			// vertically centred.
			table.Attach(sampleIntervalUnitLabel, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			sampleIntervalLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(sampleIntervalLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;
			table.Attach(sampleRateUnitLabel, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			sampleRateLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(sampleRateLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;
			table.Attach(numSamplesUnitLabel, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			numSamplesLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(numSamplesLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;
			table.Attach(resolutionUnitLabel, 0, 1, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			resolutionLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(resolutionLabel, 1, 3, currentRow, currentRow+1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow++;

			//Set result to UI
			this.sampleIntervallbl = sampleIntervalLabel;
			this.sampleRatelbl = sampleRateLabel;
			this.samplesLbl = numSamplesLabel;
			this.resolutionLblTex = resolutionUnitLabel;
			this.resolutionlbl = resolutionLabel;
		}

		/// <summary>
		/// Skips the assignment when the text already matches, so repeated updates with the same
		/// string leave the label untouched.
		/// </summary>
		public void SetSampleInterval(string interval)
		{
			if (sampleIntervallbl.Text != interval)
			{
				sampleIntervallbl.Text = interval;
			}
		}

		public void SetSampleRate(string rate)
		{
			if (sampleRatelbl.Text != rate)
			{
				sampleRatelbl.Text = rate;
			}
		}

		public void SetNumSamples(string samples)
		{
			if (samplesLbl.Text != samples)
			{
				samplesLbl.Text = samples;
			}
		}

		/// <summary>
		/// Unlike the other setters, this one also makes the resolution caption and value visible,
		/// which undoes an earlier HideResolution.
		/// </summary>
		public void SetResolution(string resEnhance)
		{
			if (resolutionlbl.Text != resEnhance)
			{
				resolutionlbl.Text = resEnhance;
			}
			resolutionlbl.Visible = true;
			resolutionLblTex.Visible = true;
		}

		/// <summary>
		/// Only stores the flag; no label follows it.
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

		/// <summary>
		/// Hides both labels of the resolution row; the next SetResolution call shows them again.
		/// </summary>
		public void HideResolution()
		{
			resolutionLblTex.Visible = false;
			resolutionlbl.Visible = false;
		}

	}
}
