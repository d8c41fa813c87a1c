/*
 * Frame that lays out a wrapped caption, a buffer-count spin button ranged 1 to 10000 with its
 * unit label, and a frame title from resource strings with ampersands removed. Spin changes reach
 * a presenter that is created and activated last in the constructor, and SetWaveformBufferCount
 * writes values back.
 */
#region Using Directives
using System;
using System.Resources;
using Gtk;
#endregion

namespace Velbebex
{
	internal partial class WaveformBufferPanel : Gtk.Frame, IWaveformBufferView
	{
		public IColourPresenter GetPresenter ()
		{
			return presenter;
		}

		public WaveformBufferPanel ()
		{			
			ResourceManager rm = new ResourceManager (typeof (UiResources));
			
			Gtk.VBox vbox1;
			Gtk.Label w1;
			Gtk.HBox hbox1;
			Gtk.Label w2;

			vbox1 = new Gtk.VBox ();
			vbox1.WidthRequest = 390;
			w1 = new Gtk.Label(rm.GetString("DetailsWaveformBuffers").
                               Replace("&", ""));
			w1.WidthRequest = 380;
			w1.Xalign = 0F;
			w1.LineWrap = true;
			vbox1.Add (w1);
			hbox1 = new Gtk.HBox ();
			hbox1.WidthRequest = 380;
            bufferCountSpin = new Gtk.SpinButton(1, 10000, 1);
			hbox1.Add (bufferCountSpin);
            w2 = new Gtk.Label(rm.GetString("DetailsBuffers").Replace("&", ""
                                           ));
			hbox1.Add (w2);
			vbox1.Add (hbox1);
			this.Add (vbox1);
            this.Label = rm.GetString("DetailsGeneratedWaveforms").Replace("&",
                                           "");
			this.ShowAll ();
			bufferCountSpin.ValueChanged += new System.EventHandler (OnBufferCountChanged);
			
			presenter = new WaveformBufferPresenter (this);
			presenter.Activate ();
			
			rm.ReleaseAllResources ();
		}

		private void OnBufferCountChanged (object c, System.EventArgs e)
		{
			presenter.OnValueChanged (bufferCountSpin.ValueAsInt);
		}
		
		public void SetWaveformBufferCount (int value)
		{
			// A value outside 1 to 10000 is clamped to the spin button's range, so the displayed
			// count can differ from the value passed in.
			bufferCountSpin.Value = (double) value;
		}
		
	}
}
