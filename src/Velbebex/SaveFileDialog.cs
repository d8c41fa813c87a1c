/*
 * Save dialog built on FileChooserBase; CreatePrompt and OverwritePrompt are only stored flags
 * here.
 */
using System.Windows.Forms;
using Velbebex.Common.Dal;

namespace Velbebex
{
	class SaveFileDialog : FileChooserBase, ISaveFileDialog, IFileDialog, IFileFilterDialog {
		public bool CreatePrompt { get; set; }
		public bool OverwritePrompt { get; set; }
	}
}
