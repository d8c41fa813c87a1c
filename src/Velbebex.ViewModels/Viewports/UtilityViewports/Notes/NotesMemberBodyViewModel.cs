using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    /// <summary>
    /// Body of the notes viewport member: shows the content view model it is given.
    /// </summary>
    public class NotesMemberBodyViewModel : MemberBodyViewModel
    {
        public NotesMemberBodyViewModel(ViewModelBase memberContent) : base(memberContent)
        {
        }
    }
}
