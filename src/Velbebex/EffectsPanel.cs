/*
 * Keeps the persistence settings panel and its view model in step. ConfigureGui fills the combo
 * boxes and sliders from the view model with the change handlers detached, then attaches them
 * again. After that, each user edit goes through a handler that writes the new value back only
 * when it differs from the view model's current value. UpdateEnabledStates greys out controls
 * according to the view model's running and digital flags. ApplyCaptureConfig loads the
 * persistence values of the current capture window, when there is one, before showing the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Velbebex.GarraRio;
namespace Velbebex
{
	internal partial class EffectsPanel : ToolWindowBase, IEffectsView
	{
		public void ConfigureBindings()
		{
		}
		public void SuspendLayout()
		{
		}
		public void ResumeLayout(bool performLayout)
		{
		}
		#region IEffectsView implementation
		/// <summary>
		/// Decay, copy count, both mode boxes and the debug checkbox depend on IsRunning, while
		/// saturation and minimum intensity depend on IsDigital.
		/// </summary>
		public void UpdateEnabledStates()
		{
			this.hscaleDecayTicks.Sensitive = ViewModel.IsRunning;
			this.hscaleSaturation.Sensitive = ViewModel.IsDigital;
			this.hscaleMinIntensitty.Sensitive = ViewModel.IsDigital;
			this.cbNumberOfDigitalPersistedCopies.Sensitive = ViewModel.IsRunning;
			this.cbDigitalMode.Sensitive = ViewModel.IsRunning;
			this.cbPersistenceMode.Sensitive = ViewModel.IsRunning;
			this.cbDebugPersistence.Sensitive = ViewModel.IsRunning;
		}
		public void ConfigureGui()
		{
			// The handlers are detached first so the assignments below don't fire them and write
			// the same values straight back to the view model. Removing them also means repeated
			// calls never leave a handler subscribed twice.
			cbPersistenceMode.Changed                    -= HandleCbPersistenceModeChangedEvent;
			cbDigitalMode.Changed                        -= HandleCbDigitalModeChangedEvent;
			cbNumberOfDigitalPersistedCopies.Changed     -= HandleCbNumberOfDigitalPersistedCopiesChanged;
			hscaleDecayTicks.ValueChanged                -= HandleDecayTimeChangedEvent;
			hscaleSaturation.ValueChanged                -= HandleSaturationChangedEvent;
			hscaleMinIntensitty.ValueChanged             -= HandleMinIntensityChangedEvent;
			cbDebugPersistence.Clicked					 -= HandleDebugGraphEnableChangeEvent;
			this.cbPersistenceMode.Items              = ((List<string>)(ViewModel.Persistence_GetAllPersistenceModes())).ToArray();
			this.cbPersistenceMode.Text               = ViewModel.Persistence_GetCurrentPersistenceMode();
			this.cbDigitalMode.Items                  = ((List<string>)ViewModel.Persistence_GetAllDigitalPersistenceModes()).ToArray();
			this.cbDigitalMode.Text                   = ViewModel.Persistence_CurrentDigitalPersistenceMode;
			// Copy counts are shown as strings; the matching handler reads the choice back through
			// ValueAsInt.
			this.cbNumberOfDigitalPersistedCopies.Items      = ViewModel.Persistence_GetNumberOfPersistedCopies().Select(i => i.ToString()).ToArray();
			this.cbNumberOfDigitalPersistedCopies.Text       = ViewModel.Persistence_NumberOfPersistedCopies.ToString();
			this.hscaleDecayTicks.SetRange(
				ViewModel.Persistence_DecayTicksRange.Min,
				ViewModel.Persistence_DecayTicksRange.Max);
			this.hscaleDecayTicks.Value    = ViewModel.Persistence_DecayTicks;
			this.hscaleSaturation.SetRange(
				ViewModel.Persistence_SaturationRange.Min,
				ViewModel.Persistence_SaturationRange.Max);
			this.hscaleSaturation.Value    = ViewModel.Persistence_Saturation;
			this.hscaleMinIntensitty.SetRange(
				ViewModel.Persistence_MinIntensityRange.Min,
				ViewModel.Persistence_MinIntensityRange.Max);
			this.hscaleMinIntensitty.Value = ViewModel.Persistence_MinIntensity;
			this.cbDebugPersistence.Active = ViewModel.Persistence_DebugGraphEnabled;
			// Handlers are reattached only after every control holds the view model's value.
			cbPersistenceMode.Changed                    += HandleCbPersistenceModeChangedEvent;
			cbDigitalMode.Changed                        += HandleCbDigitalModeChangedEvent;
			cbNumberOfDigitalPersistedCopies.Changed     += HandleCbNumberOfDigitalPersistedCopiesChanged;
			hscaleDecayTicks.ValueChanged                += HandleDecayTimeChangedEvent;
			hscaleSaturation.ValueChanged                += HandleSaturationChangedEvent;
			hscaleMinIntensitty.ValueChanged             += HandleMinIntensityChangedEvent;
			cbDebugPersistence.Clicked					 += HandleDebugGraphEnableChangeEvent;
		}
		#endregion
		private void HandleCbPersistenceModeChangedEvent(object sender, EventArgs e)
		{
			string newValue = cbPersistenceMode.Text;
			// The comparison skips writes when the text already matches the view model, such as a
			// Changed event raised without a real change.
			if(ViewModel.Persistence_GetCurrentPersistenceMode() != newValue)
			{
				ViewModel.Persistence_SetCurrentPersistenceMode(newValue);
			}
		}
		private void HandleCbDigitalModeChangedEvent(object sender, EventArgs e)
		{
			string newValue = cbDigitalMode.Text;
			if(ViewModel.Persistence_CurrentDigitalPersistenceMode != newValue)
			{
				ViewModel.Persistence_CurrentDigitalPersistenceMode = newValue;
			}
		}
		private void HandleCbNumberOfDigitalPersistedCopiesChanged(object sender, EventArgs e)
		{
			short newValue = (short)cbNumberOfDigitalPersistedCopies.ValueAsInt;
			if(ViewModel.Persistence_NumberOfPersistedCopies != newValue)
			{
				ViewModel.Persistence_NumberOfPersistedCopies = newValue;
			}
		}
		private void HandleDecayTimeChangedEvent (object sender, EventArgs e)
		{
			// Slider values are doubles, so they are rounded to the nearest whole tick before
			// comparing, e.g. 12.6 becomes 13.
			short newValue = (short)Math.Round(hscaleDecayTicks.Value);
			if(ViewModel.Persistence_DecayTicks != newValue)
			{
				ViewModel.Persistence_DecayTicks = newValue;
			}
		}
		private void HandleSaturationChangedEvent (object sender, EventArgs e)
		{
			short newValue = (short)Math.Round(hscaleSaturation.Value);
			if(ViewModel.Persistence_Saturation != newValue)
			{
				ViewModel.Persistence_Saturation = newValue;
			}
		}
		private void HandleMinIntensityChangedEvent (object sender, EventArgs e)
		{
			// Minimum intensity is stored as a byte, so the rounded slider value is narrowed, e.g.
			// 254.6 rounds to 255.
			byte newValue = (byte)Math.Round(hscaleMinIntensitty.Value);
			if(ViewModel.Persistence_MinIntensity != newValue)
			{
				ViewModel.Persistence_MinIntensity = newValue;
			}
		}
		private void HandleDebugGraphEnableChangeEvent(object sender, EventArgs e)
		{
			// The checkbox state is written on every click, with no comparison first.
			ViewModel.Persistence_DebugGraphEnabled = cbDebugPersistence.Active;
		}
		public void ApplyCaptureConfig()
		{
			// The config is copied only when a capture window exists and does not report IsNull.
			// The panel is shown either way.
			if (ControlConfig.CurrentCaptureWindow != null && ControlConfig.CurrentCaptureWindow.IsNull == false)
			{
				ViewModel.Persistence_SetValuesFrom(ControlConfig.CurrentCaptureWindow.PersistanceConfig);
			}
			base.ShowAll();
		}
	}
}
