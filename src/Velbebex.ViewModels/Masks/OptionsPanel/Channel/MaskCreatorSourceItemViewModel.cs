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
    /// One source channel of the mask editor: selecting it makes it the channel the mask is made from.
    /// </summary>
    public class MaskCreatorSourceItemViewModel : MaskChannelItemViewModel
    {
        public MaskCreatorSourceItemViewModel(MasksModel model, string name)
            : base(name, () => model.EditorSource == name, () => model.EditorSource = name)
        {
        }
    }
}
