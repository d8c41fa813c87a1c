/*
 * Drag-and-drop handler that accepts nothing: DragEnter does nothing, and DragDrop and DragOver
 * both report false.
 */
using System.Windows.Forms;

namespace Velbebex
{
	class FileDropHandler :  IDragDropHandler
	{
		public void DragEnter(DragEventArgs e) {
		}

		public bool DragDrop(DragEventArgs e) {
			return false;
		}

		public bool DragOver(DragEventArgs e) {
			return false;
		}
	}
}
