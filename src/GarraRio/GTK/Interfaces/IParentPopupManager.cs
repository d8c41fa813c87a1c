/*
 * Contract for a parent that accepts child popup windows.
 */
using Velbebex.Services.PopupService;

namespace GarraRio.GTK.Interfaces
{
	public interface IParentPopupManager
	{
		void AddChild(IPopupWindow childWindow);
	}
}
