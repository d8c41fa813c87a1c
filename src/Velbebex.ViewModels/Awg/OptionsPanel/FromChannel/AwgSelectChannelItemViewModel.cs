/*
 * One channel button: Select writes this item's index to the shared import's Channel, and
 * IsSelected compares against it. Every import change re-raises IsSelected, so after a selection
 * only the item whose index matches shows as selected. Items stay enabled whether or not the
 * capture has data for their channel.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>One channel button of the "from channel" import.</summary>
    public class AwgSelectChannelItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        private readonly AwgChannelImport _import;
        private readonly int _index;

        public AwgSelectChannelItemViewModel(AwgChannelImport import, int index, string name)
        {
            _import = import;
            _index = index;
            Name = name;
            // The index is captured when the item is built, so button i always selects channel i.
            Select = new RelayCommand(() => _import.Channel = _index);
            _import.Changed += OnChanged;
        }

        public override string Name { get; }

        public override bool IsSelected => _import.Channel == _index;

        public override bool IsEnabled => true;

        public override ICommand Select { get; }

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(IsSelected));

        protected override void Dispose(bool disposing)
        {
            // Detaches from the import, which outlives each item.
            if (disposing) _import.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
