/*
 * Names the two directions in which a multi-state list can be laid out.
 */
namespace GarraRio.GTK.Controls.MultiState
{
	public enum MultiStateListOrientation
	{
		Horizontal = 0,
		Vertical = 1,
	}
}
