/*
 * Keeps one parent window in a static field shared by every instance, set through SetParentWindow
 * and read by GetParentWindow, ParentView and both message boxes. Each message box method shows a
 * single OK button through MessageBoxAdapter and returns true.
 */
using System.Windows.Forms;

namespace Velbebex
{
	internal partial class DialogService : IDialogService
	{
		public static Gtk.Window GetParentWindow()
		{
			return parentWindow;
		}

		public static void SetParentWindow(Gtk.Window window)
		{
			parentWindow = window;
		}

		public object ParentView
		{
			get { return GetParentWindow(); }
			set { }
		}

		public void BeginInvoke(System.Action action)
		{
			mainThreadInvoker.InvokeOnMainThread(action);
		}

		public void InvokeIfRequired(System.Action action)
		{
			// This has the same body as BeginInvoke, so any check of the current thread is left to
			// InvokeOnMainThread.
			mainThreadInvoker.InvokeOnMainThread(action);
		}

		public bool OpenDialogThenDisposeFor<T>(T value) where T : class
		{
			return this.OpenDialogFor<T>(value);
		}

		public bool ShowInfoMessageBox(string title, string message)
		{
			((ILanguageSource)new MessageBoxAdapter(GetParentWindow())).Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, null, false, null);
			return true;
		}

		public bool ShowErrorMessageBox(string title, string message)
		{
			((ILanguageSource)new MessageBoxAdapter(GetParentWindow())).Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, null, false, null);
			return true;
		}

		public void FlushApplicationEvents()
		{
		}
	}
}
