/*
 * Shows four caption-and-value label rows in a caller's Gtk.Table and implements IWaveformView
 * through write-only string properties that fill the value labels. The constructor reads the
 * captions from WaveformStrings, attaches each caption in column 0 and its value label across
 * columns 1 to 3, and advances the caller's row counter past the four rows. Visibility is applied
 * in two ways. The Visible setter shows or hides all eight labels at once, and each value property
 * reapplies the current flag to its own row after writing text, so the rows end up matching the
 * flag whichever order the calls come in.
 */
using System;
using System.Reactive;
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
	internal class WaveformPanel : IWaveformView, IVisible, IDisposable
	{	
		/// <summary>
		/// Starts false, so until Visible is set to true, each value property hides the row it
		/// writes.
		/// </summary>
		private bool _visible;
		/// <summary>
		/// Fields ending in Tex hold the column-0 captions; the others hold the value labels the
		/// properties write.
		/// </summary>
		private Label waveTypelblTex;
		private Label waveTypelbl;
		private Label frequencylblTex;
		private Label frequencylbl;
		private Label amplitudelblTex;
		private Label amplitudelbl;
		private Label offsetlblTex;
		private Label offsetlbl;
		
		/// <summary>
		/// currentRow is passed by ref and grows by four, so 7 in fills rows 7 to 10 and returns
		/// 11.
		/// </summary>
		public WaveformPanel(Table table, ref uint currentRow){
			Label waveTypeUnitLabel ;
			Label frequencyUnitLabel ; 
			Label amplitudeUnitLabel ; 
			Label offsetUnitLabel ;
		
			
			// These four UnitLabel variables become the empty value labels, while label1, label,
			// label2 and label3 hold the resource captions.
			waveTypeUnitLabel = new Gtk.Label();
			frequencyUnitLabel = new Gtk.Label();  
			amplitudeUnitLabel = new Gtk.Label();  
			offsetUnitLabel  = new Gtk.Label();
			
			ResourceManager resources ;
			resources = new ResourceManager(typeof(WaveformStrings)) ;
			
			var label1 = new Label(resources.GetString("lbWaveType.Text"));
			label1.SetLabelStyle();
			var label = new Label(resources.GetString("lbSignalPerUnit.Text"));
			label.SetLabelStyle();
			var label2 = new Label(resources.GetString("lbSignalPKPKUnit.Text"));
			label2.SetLabelStyle();
			var label3 = new Label(resources.GetString("lbOffsetUnit.Text"));
			label3.SetLabelStyle();
			// Every caption has already been copied into its label, so releasing the cached
			// resource sets here leaves the labels' text intact.
			resources.ReleaseAllResources()  ;

			table.Attach(label1, 0, 1, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			waveTypeUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(waveTypeUnitLabel, 1, 3, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			// Only the wave-type caption is left-aligned here; the other captions keep the
			// alignment they have after SetLabelStyle.
			label1.SetAlignment(0.0f, 0.5f);
			currentRow = (uint) (currentRow + 1);

			table.Attach(label, 0, 1, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			frequencyUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(frequencyUnitLabel, 1, 3, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow = (uint) (currentRow + 1);
			
			table.Attach(label2, 0, 1, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			amplitudeUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(amplitudeUnitLabel, 1, 3, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow = (uint) (currentRow + 1);
			
			table.Attach(label3, 0, 1, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			offsetUnitLabel.SetAlignment(0.0f, 0.5f);
			table.Attach(offsetUnitLabel, 1, 3, currentRow, currentRow + 1, AttachOptions.Fill, AttachOptions.Fill, 3, 3);
			currentRow = (uint) (currentRow + 1);
			
			//Set result to UI
			this.waveTypelblTex = label1 ;
			this.waveTypelbl = waveTypeUnitLabel ;
			this.frequencylblTex = label ;
			this.frequencylbl  = frequencyUnitLabel ;  
			this.amplitudelblTex = label2 ;
			this.amplitudelbl= amplitudeUnitLabel ;  
			this.offsetlblTex = label3 ;
			this.offsetlbl  = offsetUnitLabel ;

		}
		
	    /// <summary>
	    /// Write-only, so callers cannot read the shown value back. The text is compared first so
	    /// that an unchanged value is not reassigned, and then the amplitude row takes the current
	    /// Visible flag.
	    /// </summary>
	    public string Amplitude 
		{
			set 
			{
				if (amplitudelbl.Text != value)
				{
					amplitudelbl.Text = value;
				}

				amplitudelblTex.Visible = Visible ;
				amplitudelbl.Visible = Visible ;
			}
		}
        /// <summary>
        /// Same pattern for the frequency row: the text is written only when it changes, then the
        /// row takes the current flag.
        /// </summary>
        public string Frequency 
		{
			set 
			{
				if (frequencylbl.Text != value)
				{
					frequencylbl.Text = value;
				}

				frequencylblTex.Visible = Visible;
				frequencylbl.Visible = Visible;
			}
		}
        /// <summary>
        /// Same pattern for the offset row.
        /// </summary>
        public string Offset 
		{
			set 
			{
				if (offsetlbl.Text != value)
				{
					offsetlbl.Text = value;
				}

				offsetlblTex.Visible = Visible ;
				offsetlbl.Visible = Visible ;
			}
		}
        /// <summary>
        /// Same pattern for the wave-type row.
        /// </summary>
        public string WaveType
		{
			set
			{
				if (waveTypelbl.Text != value)
				{
					waveTypelbl.Text = value;
				}

				waveTypelblTex.Visible = Visible ;
				waveTypelbl.Visible = Visible ;
			}
		}

		public void Dispose()
        {
			
        }

		public bool Visible
        {
			get
            {
                return _visible;
            }
			// Besides storing the flag, the setter updates all eight labels at once, so a hidden
			// panel can be shown again without rewriting any value.
			set
            {
                _visible = value;

				amplitudelbl.Visible = value;
				amplitudelblTex.Visible = value;

				frequencylbl.Visible = value;
				frequencylblTex.Visible = value;

				offsetlbl.Visible = value;
				offsetlblTex.Visible = value;

				waveTypelbl.Visible = value;
				waveTypelblTex.Visible = value;
			}
        }
	}
}
