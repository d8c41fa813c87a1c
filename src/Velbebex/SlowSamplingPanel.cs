/*
 * Panel that forwards the transition combo selection and the display check box to the presenter,
 * and fills those controls and a capture-time label when the presenter calls it.
 */
#region Using Directives
using System;
using Velbebex.GarraRio.Properties;
#endregion

namespace Velbebex
{
	internal partial class SlowSamplingPanel : ISlowSamplingView
	{
		public IColourPresenter GetPresenter ()
		{
			return presenter;
		}
		
		private void OnTransitionChanged (object c, System.EventArgs e)
		{
			presenter.OnValueChanged (transitionCombo.SelectedValue);
		}

		private void OnDisplayToggled (object c, System.EventArgs e)
		{
			presenter.OnValueChanged (displayCheck.Checked);
		}

		public void PopulateSlowSampTransChoices (CollectionTime[] collectionTimes)
		{
			transitionCombo.SetItems (collectionTimes);
		}
		
		public void SetSlowSamplingTransition (CollectionTime collectiontime)
		{
			transitionCombo.SelectItem (collectiontime);
		}
		
		public void PopulateSlowSampTransForCurrentDevice(CollectionTime transition)
		{
			// With no transition the label shows only the resource text; otherwise the label reads
			// the resource text, a space, then the transition's string form.
			if (transition == null) {
				
				captureTimeLabel.Text = Velbebex.GarraRio.Properties.ObsoleteResources.detailsCaptureTime;
				return;
			}
			
			// This sets FormatTimes on the caller's object before ToString, and the flag stays
			// true on that object afterwards.
			transition.FormatTimes = true;
			
			captureTimeLabel.Text = Velbebex.GarraRio.Properties.ObsoleteResources.detailsCaptureTime + " " + transition.ToString();
		}
		
		public void SetSlowSamplingDisplay (bool enabled)
		{
			displayCheck.Checked = enabled;
		}
	}
}
