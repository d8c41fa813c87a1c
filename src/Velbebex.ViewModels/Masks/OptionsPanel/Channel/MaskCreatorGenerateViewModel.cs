/*
 * Exposes the mask generation command, which runs the model's Generate and is enabled only while
 * the model's CanGenerate is true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Masks.OptionsPanel.Channel
{
    /// <summary>
    /// Generates the mask from the source channel of the latest buffer.
    /// </summary>
    public class MaskCreatorGenerateViewModel : MasksModelViewModelBase
    {
        private readonly RelayCommand _generate;

        public MaskCreatorGenerateViewModel(MasksModel model = null) : base(model)
        {
            _generate = new RelayCommand(() => Model.Generate(), () => Model.CanGenerate);
        }

        public ICommand GenerateMask => _generate;

        protected override void OnModelChanged(string propertyName)
        {
            // Any model property change re-queries CanGenerate, because the command cannot tell
            // which properties it depends on; without this the button would keep a stale enabled
            // state.
            _generate.RaiseCanExecuteChanged();
        }
    }
}
