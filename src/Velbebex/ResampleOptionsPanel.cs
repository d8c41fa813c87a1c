/*
 * Frame that passes the resample check box state (as a bool) and the size spin value (as an int)
 * to the presenter through OnValueChanged, and lets the presenter set both controls back.
 */
#region Using Directives
using System;
using Gtk;
#endregion

namespace Velbebex
{
	internal partial class ResampleOptionsPanel : Gtk.Frame, IResampleOptionsView
	{		
		public IColourPresenter GetPresenter () 
		{
			return presenter;
		}

		private void OnResampleToggled (object c, System.EventArgs e) {

			presenter.OnValueChanged (resampleCheck.Active);
		}

		private void OnResampleSizeChanged (object c, System.EventArgs e)
		{
			presenter.OnValueChanged (resampleSizeSpin.ValueAsInt);
		}

		public void SetResampleSize (int value)
		{
			resampleSizeSpin.Value = (double) value;
		}
		
		public void SetResampleActive (bool value)
		{
			resampleCheck.Active = value;
		}
	}
}
