/*
 * Creates this assembly's Gtk-backed file dialogs. The custom save dialog ignores the extender it
 * is given, and the save extender is a BufferSaveOptions built over the manager.
 */
using System.Windows.Forms;

namespace Velbebex
{
	class GtkDialogFactory : IDialogFactory {
		public override ISaveFileDialog CreateSaveFileDialog() {
			return new SaveFileDialog();
		}

		public override IOpenFileDialog CreateOpenFileDialog() {
			return new OpenFileDialog();
		}

		public override ICustomSaveDialog CreateCustomSaveFileDialog(ISaveExtender extenderControl) {
			return new CustomSaveFileDialog();
		}

		public override ISaveExtender CreateSaveExtender(IExtenderManager manager) {
			return new BufferSaveOptions(manager);
		}
	}
}
