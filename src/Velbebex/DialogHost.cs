/*
 * Holds the Gtk window that owns dialogs; a null owner is allowed.
 */
using System.Windows.Forms;
using Gtk;
using Velbebex.MVVM;

namespace Velbebex
{
	partial class DialogHost : IDialogHost {
		Window owner_;

		public DialogHost(Window owner = null) {
			owner_ = owner;
		}
	}
}
