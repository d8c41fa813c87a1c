/*
 * Save dialog that returns itself as its ISaveFileDialog through SaveDialog, and declares a
 * filter-index event.
 */
using System;
using System.Windows.Forms;

namespace Velbebex
{
	class CustomSaveFileDialog : SaveFileDialog, ICustomSaveDialog, IFileFilterDialog {
		public event Action<int> FilterIndexChanged;

		public ISaveFileDialog SaveDialog	{get { return this; }}
	}
}
