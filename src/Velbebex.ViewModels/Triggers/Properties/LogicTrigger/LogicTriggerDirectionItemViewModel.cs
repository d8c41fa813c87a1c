/*
 * Makes one LogicTriggerDirection value a selectable item. Its command writes that value into the
 * shared LogicDirection, and IsSelected compares the stored value with it. Selecting one item
 * therefore makes every sibling on the same settings read unselected. The item is available only
 * while the effective type is Logic.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// One choice of when the logic trigger fires (level, goes true, goes false).
    /// </summary>
    public class LogicTriggerDirectionItemViewModel : TriggerSettingsViewModelBase
    {
        private readonly LogicTriggerDirection _direction;

        public LogicTriggerDirectionItemViewModel(TriggerSettings settings, LogicTriggerDirection direction) : base(settings)
        {
            _direction = direction;
            // The lambda reads the readonly field, so each item's command always sets the
            // direction the item was built with.
            SelectDirection = new RelayCommand(() => Settings.LogicDirection = _direction);
        }

        public string Direction => _direction.ToString();

        public bool IsSelected => Settings.LogicDirection == _direction;

        public ICommand SelectDirection { get; }

        public override bool IsAvailable => base.IsAvailable && Settings.EffectiveType == TriggerType.Logic;
    }
}
