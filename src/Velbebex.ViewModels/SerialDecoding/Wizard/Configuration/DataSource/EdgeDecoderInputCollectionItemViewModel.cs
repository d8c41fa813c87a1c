/*
 * Represents one data pin of a parallel bus. Its two commands hand the item and a direction back
 * to the owning collection, which performs the move.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.GarraRio.Reactive.DataSources;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>One pin of a bus input, with buttons that move it towards the MSB or the LSB.</summary>
    public class EdgeDecoderInputCollectionItemViewModel : AnalogDecoderInputViewModel
    {
        public EdgeDecoderInputCollectionItemViewModel(DecoderInput input, Action<EdgeDecoderInputCollectionItemViewModel, int> move) : base(input)
        {
            // A direction of -1 moves the pin towards the front of the list, where the MSB is.
            MsbShift = new RelayCommand(() => move(this, -1));
            LsbShift = new RelayCommand(() => move(this, 1));
        }

        public ICommand MsbShift { get; }

        public ICommand LsbShift { get; }

        /// <summary>
        /// Returns null when Source is negative or past the end of ChannelNames, so a pin with no
        /// channel assigned shows no channel.
        /// </summary>
        public IDataSourceOptionsSet SelectedDataSource => Input.Source >= 0 && Input.Source < ChannelNames.Length ? new ChannelDataSource(Input.Source, ChannelNames[Input.Source]) : null;
    }
}
