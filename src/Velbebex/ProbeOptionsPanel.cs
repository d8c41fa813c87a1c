using Gtk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common;
using Velbebex.Common.Dal.Settings;
using Velbebex.Interfaces.Probes;

namespace Velbebex
{
	internal partial class ProbeOptionsPanel : ToolWindowBase, IProbeOptionsView
	{
		/// <summary>
		/// Builds the HT pickup probe mode selector
		/// </summary>
		/// <param name="resourceManager"></param>
		private void Init(System.Resources.ResourceManager resourceManager)
		{
			(HtPickupFrame = new Frame(resourceManager.GetString("HtPickupModeFrame"))).Visible = HtPickupVisible;
			PickupModeChoices = new List<Tuple<HtPickupProbeModeChoice, String>>();
			foreach (HtPickupProbeModeChoice o in Enum.GetValues(typeof(HtPickupProbeModeChoice)))
			{
				var s = AppResources.GetString(typeof(HtPickupProbeModeChoice).Name + "." + o.ToString(), true, false);
				PickupModeChoices.Add(new Tuple<HtPickupProbeModeChoice, String>(o, s));
			}
			PickupModeCombo = new EnumSelector<String> { Name = "htPickupModeCombo" };
			PickupModeCombo.SetElements(PickupModeChoices.Select(t => t.Item2).ToArray());
			PickupModeCombo.Changed += HtPickupModeComboBoxChanged;
			HtPickupFrame.Add(PickupModeCombo);
			OptionsBox.PackStart(HtPickupFrame);
			ResourceStrings.AddToolTip(PickupModeCombo, AppResources.GetString("HtPickupModeComboTooltip", true, false), AppResources.GetString("HtPickupModeComboAccessKey", true, false));
		}

		private void OnResEnhanceChanged(object sender, EventArgs e)
		{
			if (ResEnhanceCombo.Active >= 0)
			{
				Presenter.ResolutionEnhancement = Presenter.GetResolutionEnhancement(ResEnhanceCombo.Active);
			}
		}

		private void OnLowPassCutoffChanged(object sender, EventArgs e)
		{
			Presenter.LowPassCutoff = LowPassScale.Value;
		}

		private void OnActivateFilteringToggled(object sender, EventArgs e)
		{
			Presenter.LowPassEnabled = ActivateFilteringToggle.Active;
		}

		private void OnAnalogOffsetChanged(object sender, EventArgs e)
		{
			Presenter.AnalogOffset = AnalogOffsetScale.Value;
		}

		private void OnBandwidthLimitSelected(BandwidthLimit limit)
		{
			if (Presenter != null)
			{
				Presenter.BandwidthLimit = limit;
			}
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			if (Plot != null)
			{
				Plot.Zoom = (double)ZoomSpin.Value.Value;
			}
		}

		private void OnPanChanged(object sender, EventArgs e)
		{
			if (Plot != null)
			{
				Plot.Pan = (double)PanSpin.Value.Value;
			}
		}

		private void OnApplyClicked(object sender, EventArgs e)
		{
			Presenter.Apply();
		}

		/// <summary>
		/// Attaches the presenter and builds the controls that depend on it
		/// </summary>
		/// <param name="presenter"></param>
		public void Bind(IProbePresenter presenter)
		{
			Presenter = presenter;
			ActionButton.Clicked += BandwidthLimitChanged;
			ZeroOffsetControl = new ZeroOffsetView(Presenter.ZeroOffset);
			OptionsBox.Add(ZeroOffsetControl);
		}

		private void OnSettingsChanged(object sender, EventArgs e)
		{
			SyncFilterSettings();
		}

		protected override void OnShown()
		{
			UpdateView();
			base.OnShown();
		}

		/// <summary>
		/// Refreshes the panel from the current capture window
		/// </summary>
		public void UpdateView()
		{
			DeviceProbeEntry.Visible = DeviceProbeVisible;
			HtPickupFrame.Visible = HtPickupVisible;
			var captureWindow = CaptureWindowHost.CurrentCaptureWindow;
			if (captureWindow != null && !captureWindow.IsNull)
			{
				SyncFilterSettings();
				ApplyCaptureWindow(captureWindow);
				Presenter.SetCaptureWindow(captureWindow);
				Presenter.UpdateProbe();
				Presenter.UpdateChannel();
			}
			Presenter.UpdateRanges();
			Presenter.UpdateResolution();
			Presenter.UpdateFilters();
		}

		/// <summary>
		/// Copies the low pass filter and analog offset settings into their controls
		/// </summary>
		public void SyncFilterSettings()
		{
			var captureWindow = CaptureWindowHost.CurrentCaptureWindow;
			if (captureWindow == null || captureWindow.IsNull)
			{
				return;
			}

			LowPassScale.ValueChanged -= OnLowPassCutoffChanged;
			LowPassScale.Range = Presenter.LowPassCutoffRange;
			LowPassScale.Value = Presenter.LowPassCutoff;
			LowPassScale.ValueChanged += OnLowPassCutoffChanged;

			if (Presenter.AnalogOffsetRange == null)
			{
				return;
			}

			AnalogOffsetScale.ValueChanged -= OnAnalogOffsetChanged;
			AnalogOffsetScale.Step = Presenter.AnalogOffsetStep;
			AnalogOffsetScale.Range = Presenter.AnalogOffsetRange;
			AnalogOffsetScale.Value = Presenter.AnalogOffset;
			AnalogOffsetScale.ValueChanged += OnAnalogOffsetChanged;
		}

		/// <summary>
		/// Fills the resolution enhancement selector
		/// </summary>
		/// <param name="choices"></param>
		public void SetResEnhanceChoices(IList choices)
		{
			var items = new object[choices.Count];
			choices.CopyTo(items, 0);
			ResEnhanceCombo.SetElements(items);
			ResEnhanceCombo.Active = 0;
		}

		/// <summary>
		/// Selects a resolution enhancement entry
		/// </summary>
		/// <param name="index"></param>
		public void SetResEnhance(int index)
		{
			ResEnhanceCombo.Active = index;
		}

		/// <summary>
		/// Sets the state of the bit resolution combo box
		/// </summary>
		/// <param name="enabled">Whether or not the control should be enabled</param>
		public void SetResEnhanceEnabled(bool enabled)
		{
			this.ResEnhanceCombo.Sensitive = enabled;
		}

		public void SetFrequencyLabelVisible(bool visible)
		{
		}

		public void SetLowPassFilter(double frequency)
		{
		}

		/// <summary>
		/// Sets the low pass filter display state
		/// </summary>
		/// <param name="enabled">Whether filtering is enabled</param>
		/// <param name="visible">Whether filtering options should be shown</param>
		public void SetLowPassEnabled(bool enabled, bool visible)
		{
			this.LowPassBox.Visible = visible;
			this.LowPassScale.Sensitive = enabled;
		}

		/// <summary>
		/// Sets whether activate filters control is enabled
		/// </summary>
		/// <param name="enabled"></param>
		public void SetActivateFilteringEnabled(bool enabled)
		{
			this.ActivateFilteringToggle.Sensitive = enabled;
		}

		public void SetAnalogOffsetGroupEnabled(bool enableAnalog, bool enableFilter, bool visible)
		{
			this.AnalogOffsetGroup.Sensitive = enableAnalog;
			{
				var group = this.AnalogOffsetGroup;
				var show = enableAnalog;
				group.Visible = show;
			}

			this.FilterLabel.Sensitive = enableFilter;
			{
				var group = this.FilterLabel;
				var show = enableFilter;
				group.Visible = show;
			}

			this.BandwidthCombo.Sensitive = enableFilter;
			{
				var group = this.BandwidthCombo;
				var show = enableFilter;
				group.Visible = show;
			}

			if (this.Presenter != null)
			{
				var availableValues = this.Presenter.BandwidthLimitRange == null
					? null
					: this.Presenter.BandwidthLimitRange.Select(v => (Enum)v);

				this.BandwidthCombo.SetElements(availableValues ?? Enumerable.Empty<Enum>(), this.Presenter.BandwidthLimit);
			}

			this.FilteringSection.Sensitive = visible;
			this.FilteringSection.Visible = visible;
		}

		/// <summary>
		/// Sets whether activate filters control is checked
		/// </summary>
		/// <param name="check"></param>
		public void SetActivateFilteringChecked(bool check)
		{
			this.ActivateFilteringToggle.Active = check;
		}

		/// <summary>
		/// Enables the bit resolution selector
		/// </summary>
		/// <param name="enabled"></param>
		/// <param name="visible"></param>
		public void SetSelectBitsComboEnabled(bool enabled, bool visible)
		{
			this.ResEnhanceCombo.Sensitive = enabled;
			this.SelectBitsSection.Visible = visible;
		}

		public void SetScalingsVisible(bool visible)
		{
		}

		/// <summary>
		/// Sets the name of the device probe
		/// </summary>
		/// <param name="deviceProbeName">The name of the device probe</param>
		/// <param name="visible">Whether the selector should be visible</param>
		public void SetDeviceProbe(string deviceProbeName, bool visible)
		{
			if (this.DeviceProbeEntry.Text != deviceProbeName)
			{
				this.DeviceProbeEntry.Text = deviceProbeName;
			}
			this.DeviceProbeEntry.Visible = this.DeviceProbeVisible = visible;
		}

		#region IProbeOptionsView Members
		public void SetProbeEnabled(bool enabled)
		{
			this.ProbeSection.Sensitive = enabled;
		}
		public void SetCalibrationVisible(bool visible)
		{
			this.CalibrationWidget.Sensitive = visible;
			this.CalibrationWidget.Visible = visible;
		}
		public void SetOffsetVisible(bool visible)
		{
			this.OffsetWidget.Sensitive = visible;
			this.OffsetWidget.Visible = visible;
		}

		public void SetZeroOffsetVisible(bool visible)
		{
			this.ZeroOffsetControl.Sensitive = visible;
			this.ZeroOffsetControl.Visible = visible;
		}
		public void SetCouplingVisible(bool visible)
		{
		}
		public void DropDownHide()
		{
			Hide();
		}

		public void SetRangesVisible(bool p) { }

		#endregion

		/// <summary>
		/// Shows or hides the HT pickup probe mode selector
		/// </summary>
		/// <param name="visible"></param>
		/// <param name="feature"></param>
		public void SetHtPickupModeVisible(bool visible, IDeviceProbeFeature feature)
		{
			HtPickupFrame.Visible = HtPickupVisible = visible;
			if (!visible) return;
			var mode = (feature as IHtPickupProbeFeature).Mode;
			PickupModeCombo.Selection = PickupModeChoices.First(t => t.Item1 == mode).Item2;
			HtPickupFrame.ShowAll();
		}

		private void HtPickupModeComboBoxChanged(Object sender, EventArgs e)
		{
			var newChoice = PickupModeChoices.First(t => t.Item2 == ((EnumSelector<string>)sender).Selection).Item1;
			CaptureWindowHost.CurrentCaptureWindow.DeviceModelAdapters.DeviceModel.GetChannel(Channel).Probe.HtPickupFeature.TrySetMode(newChoice);
		}
		private void BandwidthLimitChanged(Object c, EventArgs a)
		{
			DropDownHide();
			Presenter.DataContext.BandwidthLimit.Execute(null);
		}

	}
}
