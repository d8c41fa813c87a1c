/*
 * Tracks whether a power source is busy through a GTK message-box adapter. BusyFormSetup creates
 * the owner's busyForm, records each response in lastResponse and then calls the completion
 * callback, while BusyFormRunner runs that form modally. Until busyForm exists,
 * PowerSourceBusyFormResult gives None.
 */
using System.Windows.Forms;
using Gtk;
using Velbebex.Common;

namespace Velbebex
{	
	internal partial class PowerSourceBusyForm : MessageBoxAdapter, IPowerSourceBusyForm
	{	
		public bool IsBusy()
		{
			return busy;
		}

		private void SetBusy(bool value)
		{
			busy = value;
		}
		
		public PowerSourceBusyForm(Gtk.Window parent = null) : base(parent)
		{
			lastResponse = ResponseType.None;
		}
		
		public DialogResult PowerSourceBusyFormResult
		{
			// Ok maps to OK and No maps to No; every other response, including the None set in the
			// constructor, maps to None. Each read also copies the form's busy state and logs it.
			get
			{
				var form = busyForm;
				if (form == null)
					DialogResult = DialogResult.None;
				else
				{
					var response = lastResponse;
					if (response == ResponseType.Ok)
						DialogResult = DialogResult.OK;
					else if (response == ResponseType.No)
						DialogResult = DialogResult.No;
					else
						DialogResult = DialogResult.None;
					SetBusy(busyForm.IsBusy());
					Support.Logging.LogPowerSourceBusy(IsBusy());
				}

				return DialogResult;
			}
		}
		
		public void ClosePowerSourceBusyForm(ReconnectionType reconnectionType, bool savePreferences)
		{
			Close();
		}

		private sealed partial class BusyFormSetup
		{
			public BusyFormSetup()
			{
			}

			internal void Show()
			{
				this.owner.busyForm = new BusyForm(title, completedCallback);
				this.owner.busyForm.Response += delegate(object sender, ResponseArgs e)
				{
					// The response is stored before the callback runs, so a callback that reads
					// PowerSourceBusyFormResult sees this response.
					this.owner.lastResponse = e.ResponseId;
					var p = this.completedCallback;
					if (p == null)
					{
						return;
					}

					p();
				};
				this.owner.busyForm.ShowAll();
			}
		}

		private sealed partial class BusyFormRunner
		{
			public BusyFormRunner()
			{
			}

			internal void Run()
			{
				this.result = this.owner.busyForm.Run();
			}
		}
	}
}
