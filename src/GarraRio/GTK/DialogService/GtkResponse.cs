/*
 * Predefined GTK dialog response codes, all negative, matching the integers a GTK dialog run
 * returns.
 */
namespace GarraRio.GTK.DialogService
{
	public enum GtkResponse
	{
		GtkResponseNone = -1,
		GtkResponseReject = -2,
		GtkResponseAccept = -3,
		GtkResponseDeleteEvent = -4,
		GtkResponseOk = -5,
		GtkResponseCancel = -6,
		GtkResponseClose = -7,
		GtkResponseYes = -8,
		GtkResponseNo = -9,
		GtkResponseApply = -10,
		GtkResponseHelp = -11,
	}
}
