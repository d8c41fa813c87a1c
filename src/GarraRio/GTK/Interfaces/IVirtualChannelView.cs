/*
 * Exposes the channel index that a virtual channel view represents.
 */
namespace GarraRio.GTK.Interfaces
{
	public interface IVirtualChannelView
	{
		int ChannelIndex { get; }
	}
}
