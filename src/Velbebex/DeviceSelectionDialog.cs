/*
 * Wraps a GTK dialog behind IDeviceSelectionDialog and passes list operations and selection
 * straight to the deviceList widget. OnResponse turns GTK responses into the interface's button
 * events. The interface's Shown event is forwarded to the widget's own Shown signal, and the
 * enabled flags and dialog result are only kept in fields here.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Velbebex.Common;
using Gtk;
using Velbebex.MVVM.GTK;

namespace Velbebex
{
	internal partial class DeviceSelectionDialog : Gtk.Dialog, IDeviceSelectionDialog
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event Action<bool> SelectedIndexChanged = delegate { };

		public event EventHandler DeviceListDoubleClick = delegate { };

		public event EventHandler RefreshButtonClick = delegate { };

		public event EventHandler OkButtonClick = delegate { };

		public event EventHandler CancelButtonClick = delegate { };

		public event MouseEventHandler DeviceListMouseDown = delegate { };

		public event CancelEventHandler Closing = delegate { };

		public string SelectedItem
		{
			get
			{
				return deviceList.SelectedText;
			}
		}

		public int SelectedIndex
		{
			get
			{
				// The index is read from the widget's Active property, and assigning it changes
				// the widget's selection.
				return deviceList.Active;
			}
			set
			{
				deviceList.Active = value;
			}
		}

		public DialogResult DialogResult
		{
			set
			{
				dialogResult = value;
			}
			get
			{
				return dialogResult;
			}
		}

		public System.Drawing.Icon ErrorIcon
		{
			get
			{
				return errorIcon;
			}

			private set
			{
				errorIcon = value;
			}
		}

		public bool OkButtonEnabled
		{
			set
			{
				okButtonEnabled = value;
			}

			private get
			{
				return okButtonEnabled;
			}
		}

		public bool RefreshButtonEnabled
		{
			set
			{
				refreshButtonEnabled = value;
			}

			private get
			{
				return refreshButtonEnabled;
			}
		}

		public bool DeviceListBoxEnabled
		{
			set
			{
				deviceListBoxEnabled = value;
			}

			private get
			{
				return deviceListBoxEnabled;
			}
		}

		public int ItemCount
		{
			get
			{
				return deviceList.ItemCount;
			}
		}

		public void SetCursor(CursorType cursor)
		{
		}

		public void ItemsAdd(string str)
		{
			deviceList.AddItem(str);
		}

		public void ImagesAdd(string key, System.Drawing.Image image)
		{
		}

		public void ClearItems()
		{
			deviceList.ClearItems();
		}

		public void SetError(string str)
		{
		}

		public void DeviceListSuspendLayout()
		{
		}

		public void DeviceListResumeLayout(bool performLayout)
		{
		}

		void IDeviceSelectionDialog.Close()
		{
			this.Destroy();
		}

		/// <summary>
		/// Ok raises OkButtonClick and Close raises CancelButtonClick; any other response raises
		/// neither. The base handler runs afterwards, so subscribers see the click before GTK's
		/// default response handling.
		/// </summary>
		protected override void OnResponse(Gtk.ResponseType response_id)
		{
			if (response_id == Gtk.ResponseType.Ok)
			{
				OkButtonClick(this, EventArgs.Empty);
			}
			else if (response_id == Gtk.ResponseType.Close)
			{
				CancelButtonClick(this, EventArgs.Empty);
			}
			base.OnResponse(response_id);
		}

		/// <summary>
		/// Subscribers are attached to the base widget's Shown event, so they fire when GTK shows
		/// the dialog.
		/// </summary>
		event EventHandler IDeviceSelectionDialog.Shown
		{
			add
			{
				base.Shown += value;
			}

			remove
			{
				base.Shown -= value;
			}
		}
	}
}
