namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    /// <summary>The header of the notes viewport member, titled Notes.</summary>
    public class NotesMemberHeaderViewModel : MemberHeaderViewModel
    {
        public NotesMemberHeaderViewModel(NotesMemberBodyViewModel body) : base(body, "Viewports.Notes")
        {
        }
    }
}
