/*
 * Holds what each decoder input row shares: a fixed name, a required flag and one source item per
 * channel name. A subclass calls FillSources with its model input. Each item then reports whether
 * its channel is the input's source. When picked, it sets that source and refreshes every item and
 * the row.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>A decoder input on the wizard's inputs page: its name and the channels it can read.</summary>
    public abstract class DecoderInputViewModelBase : ViewModelBase
    {
        protected DecoderInputViewModelBase(string name, bool isRequired)
        {
            Name = name;
            IsRequired = isRequired;
        }

        public string Name { get; }

        public bool IsRequired { get; }

        public ObservableCollection<SerialDecodingDataSourceItemViewModel> Sources { get; } = new ObservableCollection<SerialDecodingDataSourceItemViewModel>();

        /// <summary>The channel names the inputs can take (A, B, …).</summary>
        public static string[] ChannelNames { get; set; } = { "A", "B", "C", "D" };

        protected void FillSources(DecoderInput input)
        {
            // Clearing first lets a second call replace the items instead of adding duplicates.
            Sources.Clear();
            for (int i = 0; i < ChannelNames.Length; i++)
            {
                // The for loop shares one i across all closures. Without this copy, with four
                // names, every item would test and set index 4.
                int index = i;
                Sources.Add(new SerialDecodingDataSourceItemViewModel(ChannelNames[i], () => input.Source == index, () =>
                {
                    input.Source = index;
                    // Every item rechecks its selected state, so the channel chosen before shows
                    // as unselected.
                    foreach (var s in Sources) s.Invalidate();
                    Invalidate();
                }));
            }
        }
    }
}
