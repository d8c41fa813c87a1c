/*
 * Implements IChannelToolbar as a GTK Toolbar that holds a channel button, probe button and
 * coupling popup for each channel, plus popups for a signal generator. BuildLayout packs the
 * per-channel widgets into one or two rows, and the size-allocation handler then evens out the
 * channel button widths once. Change handlers pass coupling and channel edits to siggenSmartView.
 * The Populate and Set methods update the coupling popups and probe panels, which are indexed by
 * channel. SetSiggenPopupStyle must create siggenPopup before ShowSiggenPopup will show anything.
 */
using System;
using Gdk;
using Gtk;

using Velbebex.Common;

namespace Velbebex
{
	partial class ChannelToolbar : Toolbar, IChannelToolbar
	{
		public SiggenSmartView GetSiggenSmartView()
		{
			return this.siggenSmartView;
		}

		/// <summary>
		/// Does nothing until SetSiggenPopupStyle has stored a popup. The popup is placed at the
		/// parent window origin, shifted right by the sender's left offset and down to the
		/// toolbar's bottom edge. For example, a window at (100, 50), a sender at left 30 and a
		/// toolbar with top 0 and height 40 put the popup at (130, 90).
		/// </summary>
		void ShowSiggenPopup (object sender, EventArgs e)
		{
			if (this.siggenPopup == null) {
				return;
			} else {
				int x, y;
				base.ParentWindow.GetPosition (out x, out y);
				x += ((Widget)sender).Allocation.Left;
				y += this.Allocation.Top + this.Allocation.Height;
				this.siggenPopup.ShowAll ();
				this.siggenPopup.Move (x, y);
			}
		}

		/// <summary>
		/// Builds a popup over the signal generator presenter and the connect-detect button, with a
		/// fixed size and without modality.
		/// </summary>
		void CreateMapPopup ()
		{
			PopupWindow popup = new PopupWindow(Velbebex.Common.AppResources.GetString("VV_PopupMapButtonTooltip", true, false), this.siggenSmartView.GetPresenter(), this.owner, this.connectDetectButton, this);
			popup.SetResizable(false);
			popup.SetModal(false);
		}

		/// <summary>
		/// Runs only once, guarded by widthsEqualised, so later allocations skip the work,
		/// including any caused by the new size requests. It finds the widest of the first
		/// channelCount buttons, then asks each narrower button for that width at its current
		/// height. For example, widths 40, 52 and 47 become requests of 52 for the first and third
		/// buttons.
		/// </summary>
		void EqualiseChannelButtonWidths (object sender, SizeAllocatedArgs e)
		{
			if (!this.widthsEqualised) {
				int width = 0;
				for (int i = 0; i < this.channelCount; i++) {
					if (width < this.channelButtons [i].Allocation.Width) {
						width = this.channelButtons [i].Allocation.Width;
					}
				}
				for (int j = 0; j < this.channelCount; j++) {
					if (width != this.channelButtons [j].Allocation.Width) {
						this.channelButtons [j].SetSizeRequest (width, this.channelButtons [j].Allocation.Height);
					}
				}
				this.widthsEqualised = true;
			}
		}

		/// <summary>
		/// The sender must be a ConfigButton of Coupling whose Tag holds the channel index, or the
		/// casts throw.
		/// </summary>
		void OnCouplingChanged (object sender, EventArgs e)
		{
			ConfigButton<Velbebex.Common.DalDefinitions.Coupling> button = (ConfigButton<Velbebex.Common.DalDefinitions.Coupling>)sender;
			this.siggenSmartView.SetCoupling((int)(button.Tag), button.SelectedItem);
		}

		/// <summary>
		/// The widget's Name must be the channel number as text; Convert.ToInt32 throws a
		/// FormatException otherwise.
		/// </summary>
		void OnChannelWidgetChanged (object sender, EventArgs e)
		{
			ChannelWidget widget = (ChannelWidget)sender;
			this.siggenSmartView.SetChannelSetting(System.Convert.ToInt32((widget.Name)), widget.Value);
		}

		/// <summary>
		/// When showing, an item that is already packed is left alone so it is never added twice.
		/// The siggen button goes to the end of the box and every other item goes to the start.
		/// </summary>
		void UpdateToolItem (Widget widget, bool visible)
		{
			if (visible == true) {
				foreach (Widget child in this.buttonBox.Children) {
					if (child == widget) {
						return;
					}
				}

				if (widget == this.siggenButton) {
					this.buttonBox.PackEnd (widget, false, false, 0);
				} else {
					this.buttonBox.PackStart (widget, false, false, 0);
				}
			} else {
				foreach (Widget child in this.buttonBox.Children) {
					if (child == widget) {
						this.buttonBox.Remove (child);
					}
				}
			}
		}

		/// <summary>
		/// A layout with more than four channels is split, with the first channelCount / 2 channels
		/// on the top row. For example, 5 channels give 5 / 2 = 2, so channels 0 and 1 go on top
		/// and 2 to 4 go below. With 4 or fewer, every channel is on the top row. The widget arrays
		/// need at least channelCount entries.
		/// </summary>
		void BuildLayout (ChannelLayout layout)
		{
			this.mainBox.PackStart (this.topRow, false, false, 0);
			this.mainBox.PackStart (this.bottomRow, false, false, 0);
			this.channelCount = layout.ChannelCount;
			bool twoRows = this.channelCount > 4;
			for (int i = 0; i < this.channelCount; i++) {
				HBox row = !twoRows || i <= (this.channelCount / 2) - 1 ? this.topRow : this.bottomRow;

				row.PackStart (this.channelButtons [i], false, false, 0);
				row.PackStart (this.probeButtons [i], false, false, 0);
				row.PackStart (this.couplingPopups [i], false, false, 0);

				row.PackStart (new SeparatorToolItem (), false, false, 0);
			}
			this.mainBox.ShowAll ();
			base.Show ();
		}

		/// <summary>
		/// Returns quietly when there are no popups or none for this channel. A channel past the
		/// end of the array still throws. The index is set after SetItems so that it refers to the
		/// new list.
		/// </summary>
		public void PopulateCouplingModes (int channel, System.Collections.ObjectModel.ReadOnlyCollection<Velbebex.Common.DalDefinitions.Coupling> list, int index, bool availiable)
		{
			Velbebex.Common.DalDefinitions.Coupling[] couplings;

			if (this.couplingPopups == null || this.couplingPopups [channel] == null) {
				return;
			}

			this.couplingPopups [channel].Sensitive = availiable;
			couplings = new Velbebex.Common.DalDefinitions.Coupling[list.Count];
			list.CopyTo (couplings, 0);
			this.couplingPopups [channel].SetItems (couplings);
			this.couplingPopups [channel].SelectedIndex = index;
		}

		/// <summary>
		/// Skips the call when the panel array or this channel's panel is null, and otherwise hands
		/// every probe list to that panel.
		/// </summary>
		public void PopulateProbes (int channel, ProbeDefinition[] builtIn, ProbeDefinition[] library, ProbeDefinition[] loaded, ProbeDefinition selected, bool availiable)
		{
			ProbeOptionsPanel[] panels = this.probePanels;

			if (panels == null || this.probePanels [channel] == null) {
				return;
			}

			this.probePanels [channel].SetProbes (builtIn, library, loaded, selected, availiable);
		}

		public void PopulateSAMProbeRanges (System.Collections.IList list, int index)
		{
		}

		public void PopulateSAMProbe (Velbebex.Common.Dal.Settings.SAMProbe probe)
		{
		}

		public void SetEnabledTo (bool enabled)
		{
		}

		public void SetSAMEnabledTo (bool enabled)
		{
		}

		public void SuspendNotifications ()
		{
		}

		public void ResumeNotifications ()
		{
		}

		public void SuspendToolBarLayout ()
		{
		}

		public void ResumeToolBarLayout ()
		{
		}

		/// <summary>
		/// Colours are applied in order until the channel buttons run out. For example, 8 colours
		/// and 4 buttons colour only the first 4 labels.
		/// </summary>
		public void UpdateChannelToolbarColours (System.Drawing.Color[] colours, System.Drawing.Color backGroundColour)
		{
			for (int i = 0; i < colours.Length; i++) {
				if (this.channelButtons == null || i >= this.channelButtons.Length) {
					return;
				}
				System.Drawing.Color colour = colours [i];
				this.channelButtons [i].Child.ModifyFg (StateType.Normal, new Gdk.Color (colour.R, colour.G, colour.B));
			}
		}

		public void PopulateAdc11ChannelEnabledProbe (bool enabled, int index)
		{
		}

		/// <summary>
		/// Takes effect only while no popup exists. Mso and MsoAux create a SiggenPanel, register
		/// it as the presenter's view and store it. The other listed styles leave the popup null,
		/// so a later call can still create one. Any unlisted style throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void SetSiggenPopupStyle (Velbebex.Common.Dal.Settings.SiggenStyle style, SiggenSmartView siggenSmartView)
		{
			if (this.siggenPopup != null) {
				return;
			}

			switch (style) {
			case Velbebex.Common.Dal.Settings.SiggenStyle.Mso:
			case Velbebex.Common.Dal.Settings.SiggenStyle.MsoAux:
				SiggenPanel panel = new SiggenPanel(Velbebex.Common.AppResources.GetString("VV_PopupMapButton_SettingsTooltip", true, false), style, siggenSmartView.GetPresenter(), this.owner);
				siggenSmartView.GetPresenter().SetView((ISiggenView)panel);
				this.siggenPopup = panel;
				break;
			default:
				throw new ArgumentOutOfRangeException ("VV_PopupMapButton_SettingsTooltip");
			case Velbebex.Common.Dal.Settings.SiggenStyle.None:
			case Velbebex.Common.Dal.Settings.SiggenStyle.Normal:
			case Velbebex.Common.Dal.Settings.SiggenStyle.GeneratorAdvanced:
			case Velbebex.Common.Dal.Settings.SiggenStyle.ArbGenerator:
			case Velbebex.Common.Dal.Settings.SiggenStyle.PwmGenerator:
				break;
			}
		}

		/// <summary>
		/// Ignores channels past the end of the array. A popup is sensitive only when it is both
		/// enabled and available, and it is hidden when its model has no items.
		/// </summary>
		public void SetChannelPopupEnabled (int channel, bool enabled, bool availiable, bool refreshdropdown)
		{
			if (this.couplingPopups.Length <= channel) {
				return;
			}

			this.couplingPopups [channel].Sensitive = enabled && availiable;
			this.couplingPopups [channel].Visible = this.couplingPopups [channel].Model.Items.Count > 0 ? true : false;
		}

		public void SetNumSiggenChannels (int numChannels)
		{
		}

		public void SetSiggenButtonEnable (bool enabled)
		{
			this.siggenButton.Sensitive = enabled;
		}

		public void SetConnectDetectButtonEnable (bool enabled)
		{
			this.connectDetectButton.Enabled = enabled;
		}

		public void SetDemoEnabled (bool enabled)
		{
		}

		public void DemoSignalText (int channel, string text)
		{
		}

		public void DemoSignalRefreshText (int channel)
		{
		}

		public void DemoSignalHidePopup (int channel)
		{
		}

		/// <summary>
		/// Every entry must be non-null, since each panel is called without a check.
		/// </summary>
		public void UpdatePopups ()
		{
			ProbeOptionsPanel[] panels;
			if (this.probePanels == null) {
				return;
			}

			panels = this.probePanels;
			for (int i = 0; i < panels.Length; i++) {
				panels [i].SyncFilterSettings ();
			}
		}

		public void RefreshProbeNames (ChannelConfiguration []channelConfigs)
		{
		}

		/// <summary>
		/// Sets both Visible and ChildVisible before the item is packed or unpacked.
		/// </summary>
		public bool SiggenButtonVisible {
			set {
				this.siggenButton.Visible = value;
				((Widget)(this.siggenButton)).ChildVisible = value;
				UpdateToolItem ((Widget)(this.siggenButton), value);
			}
		}

		public bool ConnectDetectButtonVisible {
			set {
				this.connectDetectButton.Visible = value;
				UpdateToolItem ((Widget)this.connectDetectButton, value);
			}
		}

		/// <summary>
		/// Visibility is set through MSOSmartView cast to MsoButton, which throws if it is another
		/// type, while packing uses the msoButton field.
		/// </summary>
		public bool MsoButtonVisible {
			set {
				((MsoButton)this.MSOSmartView).Visible = value;
				UpdateToolItem ((Widget)(this.msoButton), value);
			}
		}

		public bool DemoSignalsBarVisible {
			set {
				this.demoSignalsBarVisible = value;
			}
			private get {
				return this.demoSignalsBarVisible;
			}
		}

		public RgbLedSmartView RgbLedSmartView {
			get {
				return this.rgbLedSmartView;
			}
		}

		public DigitalIoSmartView DigitalIoSmartView {
			get {
				return this.digitalIoSmartView;
			}
		}

		public MsoSmartView MSOSmartView {
			get {
				return this.msoSmartView;
			}
		}

		bool IChannelToolbar.Visible {
			get {
				return this.Visible;
			}
			set {
				this.Visible = value;
			}
		}

		private sealed partial class ToolbarClickHandler
		{
			public ToolbarClickHandler ()
			{
			}

			/// <summary>
			/// Removes any ProbeOptionsPanel children from the toolbar, then places probePanel
			/// below the toolbar at the sender's offset, as ShowSiggenPopup does. A panel that is
			/// already visible is refreshed with UpdateView rather than shown again.
			/// </summary>
			internal void RearrangeChannelWidgets (object sender, EventArgs e)
			{
				int x, y;
				for (int i = 0; i < this.toolbar.Children.Length; i++) {
					ProbeOptionsPanel panel = this.toolbar.Children [i] as ProbeOptionsPanel;
					if (panel != null) {
						this.toolbar.Remove (this.toolbar.Children [i]);
					}
				}
				this.toolbar.ParentWindow.GetPosition (out x, out y);
				x += ((Widget)sender).Allocation.Left;
				y += this.toolbar.Allocation.Top + this.toolbar.Allocation.Height;
				if (this.probePanel.Visible) {
					this.probePanel.UpdateView ();
				} else {
					this.probePanel.ShowAll ();
				}
				this.probePanel.Move (x, y);
			}
		}

	}
}
