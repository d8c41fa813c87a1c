/*
 * Gtk open-file dialog built on FileChooserBase. ShowDialog builds a new chooser on each call,
 * copies Multiselect into it and runs it through RunDialog. OpenFile then reads the chosen
 * FileName.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Velbebex.Common.Dal;
using Enum = System.Enum;

namespace Velbebex
{
	class OpenFileDialog :FileChooserBase, IOpenFileDialog, IFileDialog, IFileFilterDialog {
		public bool Multiselect {
			get { return OpenFilesSelected; }
			set { OpenFilesSelected = value; }
		}

		public bool ShowReadOnly {
			get { return IsShowReadOnlyVisible; }
			set { IsShowReadOnlyVisible = value; }
		}

		public OpenFileDialog():base() {}

		public override IDialogResult ShowDialog(object owner) {
			// The owner is used only when it is a Gtk.Window; anything else gives a dialog with no
			// parent. The Cancel and Open buttons return the Cancel and Accept responses.
			fileChooserDialog = new Gtk.FileChooserDialog("Select Input File",
			                                              owner as Gtk.Window,
			                                              Gtk.FileChooserAction.Open,
			                                              "Cancel", Gtk.ResponseType.Cancel,
			                                              "Open", Gtk.ResponseType.Accept);
			fileChooserDialog.SelectMultiple = Multiselect;
			return RunDialog();
		}

		public Stream OpenFile() {
			// Opens the file read-only; FileStream throws if FileName is missing or cannot be
			// opened.
			return new FileStream(FileName, FileMode.Open, FileAccess.Read);
		}
	}
}
