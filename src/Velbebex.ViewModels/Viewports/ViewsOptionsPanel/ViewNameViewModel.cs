using System;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ViewRelated;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>The name of the selected view; an invalid name is shown as such and not applied.</summary>
    public class ViewNameViewModel : ViewModelBase
    {
        private readonly Func<MemberHeaderViewModel> _member;
        private string _name;

        public ViewNameViewModel(Func<MemberHeaderViewModel> selectedMember)
        {
            _member = selectedMember;
            _name = _member()?.Name ?? "";
        }

        public string Name
        {
            get => _name;
            set
            {
                if (!SetProperty(ref _name, value ?? "")) return;
                RaisePropertyChanged(nameof(IsValidViewportName));
                var member = _member();
                if (member != null && ViewNameRules.IsValid(_name)) member.Name = _name.Trim();
            }
        }

        public bool IsValidViewportName => ViewNameRules.IsValid(_name);

        /// <summary>Reads the name of the view now selected.</summary>
        public void Refresh()
        {
            _name = _member()?.Name ?? "";
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(IsValidViewportName));
        }
    }
}
