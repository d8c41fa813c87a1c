/*
 * Edits which pins make up a digital group and their order, as two lists: the included pins, most
 * significant first, and the excluded pins, kept in pin index order. Every change edits these
 * lists first and then calls Sync. Sync rewrites the group's pin list from the included list and
 * refreshes every pin, since a change to one pin can change its neighbours' move buttons.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DigitalChannels.Groups
{
    /// <summary>
    /// Picks and orders the group's pins: the included pins (MSB first) and the excluded ones.
    /// Reverse swaps the order of significance.
    /// </summary>
    public class DigitalGroupPinsViewModel : ViewModelBase
    {
        private readonly DigitalGroup _group;

        public DigitalGroupPinsViewModel(ChannelSettingsModel model, DigitalGroup group)
        {
            _group = group;
            // One view model is made per pin of the model. Each pin then goes into exactly one of
            // the two lists.
            var all = model.DigitalPins.Select(p => new DigitalGroupPinViewModel(this, p)).ToList();
            foreach (var pin in group.Pins)
            {
                // The included list follows the group's own order. Every group pin must also be
                // among the model's pins, or First throws InvalidOperationException.
                var vm = all.First(a => ReferenceEquals(a.Pin, pin));
                IncludedPinViewModels.Add(vm);
            }

            // The remaining pins keep the model's order, which the excluded list relies on when it
            // inserts by index.
            foreach (var vm in all.Where(a => !group.Pins.Contains(a.Pin))) ExcludedPinViewModels.Add(vm);
            // Reversing needs at least two included pins to have any effect.
            ReversePinSignificance = new RelayCommand(Reverse, () => IncludedPinViewModels.Count > 1);
        }

        /// <summary>The group's pins, most significant first.</summary>
        public ObservableCollection<DigitalGroupPinViewModel> IncludedPinViewModels { get; } = new ObservableCollection<DigitalGroupPinViewModel>();

        /// <summary>The other pins, in pin order.</summary>
        public ObservableCollection<DigitalGroupPinViewModel> ExcludedPinViewModels { get; } = new ObservableCollection<DigitalGroupPinViewModel>();

        public ICommand ReversePinSignificance { get; }

        internal bool IsIncluded(DigitalGroupPinViewModel pin) => IncludedPinViewModels.Contains(pin);

        internal void Toggle(DigitalGroupPinViewModel pin)
        {
            // A removed pin goes back in index order. With excluded indices 1, 4 and 6, removing
            // pin 5 counts 1 and 4, which gives position 2, between 4 and 6.
            if (IncludedPinViewModels.Remove(pin))
            {
                var index = ExcludedPinViewModels.TakeWhile(p => p.Pin.Index < pin.Pin.Index).Count();
                ExcludedPinViewModels.Insert(index, pin);
            }
            else if (ExcludedPinViewModels.Remove(pin))
            {
                // A newly included pin is appended, making it the least significant bit.
                IncludedPinViewModels.Add(pin);
            }

            Sync();
        }

        internal bool CanMove(DigitalGroupPinViewModel pin, int direction)
        {
            var i = IncludedPinViewModels.IndexOf(pin);
            // With 3 included pins, the pin at 0 cannot move -1 and the pin at 2 cannot move +1.
            return i >= 0 && i + direction >= 0 && i + direction < IncludedPinViewModels.Count;
        }

        internal void Move(DigitalGroupPinViewModel pin, int direction)
        {
            if (!CanMove(pin, direction)) return;
            var i = IncludedPinViewModels.IndexOf(pin);
            IncludedPinViewModels.Move(i, i + direction);
            Sync();
        }

        private void Reverse()
        {
            // ToList copies the pins first, because Clear would otherwise empty the sequence being
            // read.
            var reversed = IncludedPinViewModels.Reverse().ToList();
            IncludedPinViewModels.Clear();
            foreach (var pin in reversed) IncludedPinViewModels.Add(pin);
            Sync();
        }

        /// <summary>Writes the included pins into the group and refreshes every pin's state.</summary>
        private void Sync()
        {
            // The group's pins are rebuilt entirely from the included list, so the group always
            // matches its order.
            _group.Pins.Clear();
            foreach (var pin in IncludedPinViewModels) _group.Pins.Add(pin.Pin);
            // Every pin is refreshed, not only the one that changed, because its neighbours' move
            // buttons may change too.
            foreach (var pin in IncludedPinViewModels.Concat(ExcludedPinViewModels)) pin.Refresh();
            ((RelayCommand)ReversePinSignificance).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both lists hold pin view models made by this editor, so all of them are
                // disposed.
                foreach (var pin in IncludedPinViewModels.Concat(ExcludedPinViewModels)) pin.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
