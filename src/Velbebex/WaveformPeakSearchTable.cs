/*
 * Provides small GTK helpers for a capture window: a progress panel, save options, a toast
 * notifier, ruler popup handlers and a two-option frame. The progress panel either pulses on a
 * timer when the total is unknown or fills by fraction as records arrive, and it runs its widget
 * changes on the GTK main loop. The ruler popup and the two-option frame each hand user changes to
 * a presenter. The presenter in turn pushes state back through their public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Timers;

using Gtk;

using Velbebex.Automotive.Services;
using Velbebex.Automotive.ViewModels;
using Velbebex.Automotive.Views.Interfaces;
using Velbebex.Common.Interfaces;
using Velbebex.Common.VelbebexLog;
using Velbebex.GarraRio;
using Velbebex.UsageStats.Services;
using Velbebex.Common.Utilities;
using Velbebex.GarraRio.ErrorReporting;

namespace Velbebex
{
	/// <summary>
	/// Callers and the pulse timer can run off the GTK thread, so every widget change here is
	/// queued through Application.Invoke.
	/// </summary>
	internal class ProgressPanel : HBox, IWorkerProgressHandler
	{
		public ProgressPanel()
		{
			// A 100 ms interval gives about ten pulses a second while the timer runs.
			this.pulseTimer = new Timer(100);
			this.progressBar = new ProgressBar();

			pulseTimer.Elapsed += PulseTimerElapsed;
			actionButton = new Button(new Label(Velbebex.GarraRio.Properties.Resources.Cancel));
			actionButton.Clicked += ActionButtonClicked;
			base.Add(progressBar);
			// The button is packed without expanding, so the progress bar fills the rest of the
			// row.
			base.PackStart(actionButton, false, false, 0);
		}

		void ActionButtonClicked(object sender, EventArgs e)
		{
			// StartProgress may store a null onCancel, and clicking then does nothing.
			if (clickCallback != null)
			{
				clickCallback();
			}
		}

		void PulseTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// System.Timers.Timer raises Elapsed on a thread-pool thread, so the pulse is queued
			// onto the GTK main loop.
			Gtk.Application.Invoke(delegate { InternalPulse(); });
		}

		private void InternalPulse()
		{
			progressBar.Pulse();
		}

		private void Reset()
		{
			pulseTimer.Stop();
			this.Hide();
		}

		/// <summary>
		/// A maxTotal of -1 means the record count is unknown, which selects the pulsing mode and
		/// the readback text. Each start resets the fraction to 0.
		/// </summary>
		public void StartProgress(long maxTotal = -1, Action onCancel = null)
		{
			Gtk.Application.Invoke(delegate
			{
				clickCallback = onCancel;

				//Unknown quantity of data being sent back so store the total we have
				this.maxTotal = maxTotal;
				this.progressBar.Fraction = 0;

				this.progressBar.Text = maxTotal == -1 ? Velbebex.GarraRio.Properties.Resources.SettingUpReadback : Velbebex.GarraRio.Properties.Resources.Saving;

				//if we do not know the amount of records coming back show a pulsing bar (indeterminable) otherwise show a countable progress bar
				if (maxTotal == -1)
				{
					this.pulseTimer.Start();
				}
				else
				{
					this.pulseTimer.Stop();
				}

				this.ShowAll();
			});
		}

		Timer pulseTimer;
		ProgressBar progressBar;

		Action clickCallback;
		Button actionButton;

		/// <summary>
		/// This is held as a double so that the division in Update is floating point rather than
		/// integer.
		/// </summary>
		double maxTotal;

		/// <summary>
		/// recordsReceived is added to the current fraction, not set as a total. For example, with
		/// maxTotal 200, Update(50) twice gives 0.25 and then 0.5.
		/// </summary>
		public void Update(long recordsReceived)
		{
			Gtk.Application.Invoke(delegate
			{
				var fraction = this.progressBar.Fraction + (recordsReceived / this.maxTotal);
				//Never let the progress bar go beyond its total length.
				this.progressBar.Fraction = Math.Min(fraction, 1);
				this.progressBar.QueueDraw();
			});
		}
	}

	/// <summary>
	/// Lists buffer numbers 1 through NumElements, which are 1-based. For example, NumElements 4
	/// gives [1,2,3,4].
	/// </summary>
	class BufferSaveOptions : ISaveExtender
	{
		public BufferSaveOptions(IExtenderManager manager)
		{
			//Be generous for safety of data loss
			this.bufferRanges = new List<int>();
			// The cast throws InvalidCastException if manager is not an ICaptureHost.
			for(int i = 1; i <= ((ICaptureHost)manager).CurrentCaptureWindow.CircularBuffer.NumElements; i++)
				this.bufferRanges.Add(i);
		}

		List<int> bufferRanges;

		public void SetFileProperties(IFileDialogExtended fd, ISaveFileDialogExtended sfd, bool showFileSize)
		{
		}


		public SavePreference SavePreference
		{
			get { return SavePreference.Simple; }
		}

		/// <summary>
		/// Returning false means the whole capture is saved, not only the visible region.
		/// </summary>
		public bool SaveOnlyVisibleRegion
		{
			get { return false; }
		}

		public List<int> SaveBufferRange
		{
			get
			{
				return this.bufferRanges;
			}
		}
	}

	class ToastNotifier : IToastNotifier
	{
		/// <summary>
		/// This field is static, so the last window set is shared by every instance.
		/// </summary>
		static ScopeWindow sharedOwner;

		private static ScopeWindow GetSharedOwner()
		{
			return sharedOwner;
		}

		public static void SetSharedOwner(ScopeWindow owner)
		{
			sharedOwner = owner;
		}

		public ToastNotifier()
		{
		}

		/// <summary>
		/// A null window passes through the cast as null. A Gtk.Window that is not a ScopeWindow
		/// throws.
		/// </summary>
		public ToastNotifier(Gtk.Window GtkWindow = null)
		{
			SetSharedOwner((ScopeWindow)GtkWindow);
		}

		public void ShowNotification(object owner, string title, string message, ToastNotificationType type, ToastPosition position = ToastPosition.TopRight, PopupAnimation animation = PopupAnimation.None)
		{
			// While the custom toaster is not in use, it is pointed at the shared owner before
			// each notification.
			if (ToastNotificationManager.UseCustomToasterForWindows == false)
				ToastNotificationManager.SetCustomToaster(GetSharedOwner());

			ToastNotificationManager.CustomToaster.ShowNotification(title, message, type, position, animation);
		}

		public void ClosePersistentToastWarning()
		{
			PersistentToastNotificationManager.Instance.ClosePersistentWarningInTopRight();
		}
	}

	internal partial class RulerPopup : ToolWindowBase, IRulerPopupView
	{
		private bool buttonVisible;

		private void OnSettingChanged(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		private void OnToggled(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		private void OnColorChanged(object sender, EventArgs e)
		{
			NotifyRulerChanged();
		}

		/// <summary>
		/// Every handler funnels here, and each change sends the complete current settings to the
		/// presenter.
		/// </summary>
		private void NotifyRulerChanged()
		{
			presenter.UpdateRuler(GetRulerSettings());
		}

		/// <summary>
		/// Places the popup above the sender. For example, a parent at (100,200), a sender at
		/// (10,300) and a popup height of 50 move the popup to (110,450).
		/// </summary>
		public void PositionPopup(object sender, EventArgs e)
		{
			int x, y;
			parentWindow.GetPosition(out x, out y);
			x += ((Widget)sender).Allocation.Left;
			y += ((Widget)sender).Allocation.Top;
			// The popup is shown before its allocated height is read.
			base.ShowAll();
			y -= base.Allocation.Height;
			base.Move(x, y);
		}

		public bool ButtonVisible
		{
			get { return buttonVisible; }
			set { buttonVisible = value; }
		}

		/// <summary>
		/// This is the reverse of NotifyRulerChanged: it pulls the ruler from the presenter and
		/// applies it to the controls.
		/// </summary>
		public void UpdateRulerControl()
		{
			ApplyRulerSettings(presenter.GetRuler());
		}

		public void HidePopup()
		{
			base.Hide();
		}
	}

	class TimesPerDivOptions : Frame, ICheckBoxUseTimesPerDivGTK
	{
		public TimesPerDivOptions()
		{
			// The presenter is set first because the handlers and the last constructor line use
			// it.
			SetPresenter(new CheckBoxUseTimesPerDivPresenter(this));
			ResourceManager resources = new ResourceManager(typeof(UiResources));
			base.Label = resources.GetString(Resources2.Decode("", 58595));
			VBox vbox = new VBox();
			base.Add(vbox);

			timesPerDivCheckBox = new RadioBoxItem(null, resources.GetString("x/div.Text"));
			timesPerDivCheckBox.Clicked += TimesPerDivClicked;
			vbox.PackStart(timesPerDivCheckBox, false, false, 5);

			alternateCheckBox = new RadioBoxItem(timesPerDivCheckBox, resources.GetString(Resources2.Decode("", 57628)));
			vbox.PackStart(alternateCheckBox, false, false, 5);
			alternateCheckBox.Clicked += AlternateClicked;

			resources.ReleaseAllResources();
			// This call comes after both items exist, so the presenter can set the initial
			// selection.
			GetPresenter().ButtonChanged();
		}

		RadioBoxItem timesPerDivCheckBox;
		RadioBoxItem alternateCheckBox;
		CheckBoxUseTimesPerDivPresenter presenter;

		public CheckBoxUseTimesPerDivPresenter GetPresenter()
		{
			return presenter;
		}

		private void SetPresenter(CheckBoxUseTimesPerDivPresenter value)
		{
			presenter = value;
		}

		void TimesPerDivClicked (object sender, EventArgs e)
		{
			GetPresenter().ButtonChanged(timesPerDivCheckBox.Checked);
		}

		void AlternateClicked (object sender, EventArgs e)
		{
			// The value is negated so that both handlers pass true to mean that times-per-div is
			// chosen.
			GetPresenter().ButtonChanged(!alternateCheckBox.Checked);
		}

		/// <summary>
		/// True checks the times-per-div item and false checks the alternate item.
		/// </summary>
		public void SetUseTimesPerDiv(bool value)
		{
			if (value) timesPerDivCheckBox.Checked = true;
			else alternateCheckBox.Checked = true;
		}
	}
}
