/*
 * Edits the data pins of a ParallelBusDecoder. The count commands call SetPinCount on the decoder
 * and then rebuild the item list, and Invert toggles the decoder's Reversed flag. Moving a pin
 * swaps channel sources between two inputs instead of reordering the inputs. All state lives in
 * the decoder, and this view model only mirrors it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>The pins of a parallel bus, MSB first; their number steps up and down, and Invert reverses their order.</summary>
    public class EdgeDecoderInputCollectionViewModel : DecoderInputViewModelBase
    {
        private readonly ParallelBusDecoder _decoder;

        public EdgeDecoderInputCollectionViewModel(ParallelBusDecoder decoder) : base("Bus", true)
        {
            _decoder = decoder;
            Increase = new RelayCommand(() => SetCount(NumberOfDecoderInputs + 1));
            Decrease = new RelayCommand(() => SetCount(NumberOfDecoderInputs - 1));
            Invert = new RelayCommand(() =>
            {
                _decoder.Reversed = !_decoder.Reversed;
                Invalidate();
            });
            Fill();
        }

        public ObservableCollection<DecoderInputViewModelBase> SingleDecoderInputViewModels { get; } = new ObservableCollection<DecoderInputViewModelBase>();

        public int NumberOfDecoderInputs => _decoder.DataPins.Count();

        public bool IsReversed => _decoder.Reversed;

        public ICommand Increase { get; }

        public ICommand Decrease { get; }

        public ICommand Invert { get; }

        private void SetCount(int count)
        {
            _decoder.SetPinCount(count);
            Fill();
            RaisePropertyChanged(nameof(NumberOfDecoderInputs));
        }

        private void Fill()
        {
            // Items are rebuilt from the decoder's DataPins every time, so an item view model held
            // elsewhere no longer appears in this list after the count changes.
            SingleDecoderInputViewModels.Clear();
            foreach (var pin in _decoder.DataPins)
            {
                SingleDecoderInputViewModels.Add(new EdgeDecoderInputCollectionItemViewModel(pin, Move));
            }
        }

        private void Move(EdgeDecoderInputCollectionItemViewModel item, int direction)
        {
            int from = _decoder.Inputs.IndexOf(item.Input);
            int to = from + direction;
            // Index 0 is never moved or swapped into. An index of -1 (input not found) and moves
            // past the end are ignored; for example, with three inputs, moving index 2 by +1 gives
            // 3 and does nothing.
            if (from < 1 || to < 1 || to >= _decoder.Inputs.Count) return;
            // Swap the sources so each pin keeps its significance.
            var other = _decoder.Inputs[to];
            int source = other.Source;
            other.Source = item.Input.Source;
            item.Input.Source = source;
            // Every pin's view model is refreshed, because both swapped items now show new
            // sources.
            foreach (var vm in SingleDecoderInputViewModels) vm.Invalidate();
        }
    }
}
