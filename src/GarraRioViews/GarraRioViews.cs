/*
 * Declares member header views for three utility viewports, each handing its view model to
 * MemberHeaderView with a key string and a flag. The serial decoding table header passes null and
 * false, where the other two pass a key and true.
 */
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;

namespace GarraRioViews;

internal sealed class NotesMemberHeader : MemberHeaderView
{
    public NotesMemberHeader(NotesMemberHeaderViewModel vm) : base(vm, "Viewports.Notes", true) { }
}

internal sealed class SerialDecodingTableMemberHeader : MemberHeaderView
{
    public SerialDecodingTableMemberHeader(SerialDecodingTableMemberHeaderViewModel vm) : base(vm, null, false) { }
}

internal sealed class ThumbnailViewerMemberHeader : MemberHeaderView
{
    public ThumbnailViewerMemberHeader(ThumbnailViewerMemberHeaderViewModel vm) : base(vm, "Viewports.Waveforms", true) { }
}
