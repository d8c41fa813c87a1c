/*
 * Holds a blank filter setup for the table and an Add command that turns a valid setup into a new
 * filter on the shared filter collection.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>The "add filter" popover: a setup and the Add button.</summary>
    public class SerialDecodingFilterAddViewModel : ViewModelBase
    {
        public SerialDecodingFilterAddViewModel(DecodedTable table, SerialDecodingFilterCollectionViewModel collection)
        {
            SetupViewModel = new SerialDecodingFilterSetupViewModel(table);
            Add = new RelayCommand(() =>
            {
                // An invalid setup, with no column or a blank query, makes the click do nothing.
                // The setup is not reset, so the same values stay ready for the next click.
                if (SetupViewModel.IsValid) collection.Add(SetupViewModel.ToFilter());
            });
        }

        public SerialDecodingFilterSetupViewModel SetupViewModel { get; }

        public ICommand Add { get; }
    }
}
