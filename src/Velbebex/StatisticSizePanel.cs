/*
 * Frame that builds its layout in code: a wrapped caption, a spin button ranged 0 to 100 with a
 * unit label, and a frame title, all taken from resource strings with en dashes stripped. Spin
 * changes go to a presenter that is created and activated at the end of construction, and
 * SetStatisiticSize writes values back.
 */
#region Using Directives
using System;
using System.Resources;
using Gtk;
#endregion

namespace Velbebex
{
	internal partial class StatisticSizePanel : Gtk.Frame, IStatisticSizeView
	{
		public IColourPresenter GetPresenter () 
		{
			return presenter;
		}

		public StatisticSizePanel ()
		{
			ResourceManager rm = new ResourceManager(typeof(UiResources));
			Gtk.VBox vbox1;
			Gtk.Label w2;
			Gtk.HBox hbox3;
			Gtk.Label w3;

			vbox1 = new Gtk.VBox ();
			vbox1.WidthRequest = 390;
			w2 = new Gtk.Label (rm.GetString ("\xb6\xb7\xb8\xb5\xba\x8f\xb8\xab\xb7\x8f")
				.Replace("\u2013", "")
			);
			w2.WidthRequest = 380;
			w2.Xalign = 0F;
			w2.LineWrap = true;
			vbox1.Add (w2);
			hbox3 = new Gtk.HBox ();
			hbox3.WidthRequest = 380;
			sizeSpinButton = new Gtk.SpinButton (0, 100, 1);
			hbox3.Add (sizeSpinButton);
			w3 = new Gtk.Label (rm.GetString ("\xb6\xb7\xb8\xb5\xba\x8f\xb8\xab\xb7\x76")
				.Replace("\u2013", "")
			);
			hbox3.Add (w3);
			vbox1.Add (hbox3);
			this.Add (vbox1);
			this.Label = rm.GetString ("\u0095\u009b\u0099\u009c\u0098\u0088\u009b\u0097\u009c\u0088")
					.Replace("\u2013", "");
			this.ShowAll ();
			// The handler is attached before the presenter exists, but presenter is assigned
			// before Activate runs, so OnSpinValueChanged can use it if Activate changes the spin
			// value.
			sizeSpinButton.ValueChanged += new System.EventHandler (OnSpinValueChanged);
			presenter = new StatisticSizePresenter (this);
			presenter.Activate ();
			// This runs only after every GetString call has finished with the manager.
			rm.ReleaseAllResources ();
		}

		private void OnSpinValueChanged (object c, System.EventArgs e)
		{
			presenter.OnValueChanged (sizeSpinButton.ValueAsInt);
		}

		public void SetStatisiticSize (int value)
		{
			sizeSpinButton.Value = value;
		}
	}
}
