using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Masks.Toolbar
{
    /// <summary>
    /// Puts the generated mask on its channel and closes the editor ("Apply" while editing an
    /// applied mask).
    /// </summary>
    public class MasksApplyAndCloseViewModel : MasksModelViewModelBase
    {
        public MasksApplyAndCloseViewModel(MasksModel model = null) : base(model)
        {
            ApplyAndClose = new RelayCommand(() => Model.ApplyAndClose());
        }

        public ICommand ApplyAndClose { get; }

        public bool IsEditing => Model.IsEditing;
    }
}
