using System.Windows.Forms;

namespace Velbebex
{
	/// <summary>Takes what is dragged over and dropped on a window.</summary>
	interface IDragDropHandler
	{
		void DragEnter(DragEventArgs e);

		bool DragDrop(DragEventArgs e);

		bool DragOver(DragEventArgs e);
	}
}
