/*
 * Lists the device's couplings as short labels and maps the chosen label back to a Coupling for
 * the channel. ToChoice and FromChoice are the two directions of that mapping, but they are not
 * exact inverses: several couplings share a label, and each label writes back one fixed coupling.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The coupling choice of the channel (resource "Toolbars.ChannelCoupling{choice}Text").
    /// </summary>
    public class ChannelCouplingOptionViewModel : ChannelViewModelBase
    {
        public ChannelCouplingOptionViewModel(ChannelSettings channel)
            : base(channel)
        {
            // The list is built once at construction, one entry per device coupling, in the
            // device's order.
            CouplingChoices = new ObservableCollection<string>(Model.DeviceCouplings.Select(ToChoice));
        }

        public ObservableCollection<string> CouplingChoices { get; }

        public string Coupling
        {
            get => ToChoice(Channel.Coupling);
            set
            {
                var c = FromChoice(value);
                // Labels that FromChoice does not know, null included, give Unknown and leave the
                // channel unchanged. The full namespace is written out because inside this class
                // Coupling names the string property, not the enum.
                if (c != Interfaces.DalDefinitions.Coupling.Unknown) Channel.Coupling = c;
            }
        }

        /// <summary>
        /// Counts list entries, so a device offering a single coupling shows no selector.
        /// </summary>
        public bool IsAvailable => Channel.IsAvailable && CouplingChoices.Count > 1;

        public static string ToChoice(Coupling coupling)
        {
            switch (coupling)
            {
                case Interfaces.DalDefinitions.Coupling.Ac:
                case Interfaces.DalDefinitions.Coupling.Ac1M:
                    return "AC";
                case Interfaces.DalDefinitions.Coupling.Dc50R:
                    return "DC50R";
                case Interfaces.DalDefinitions.Coupling.Gnd:
                    return "GND";
                default:
                    // Ac and Ac1M both give "AC", and Dc1M and every value not listed give "DC". A
                    // channel on Ac that is written back through FromChoice("AC") therefore
                    // becomes Ac1M.
                    return "DC";
            }
        }

        public static Coupling FromChoice(string choice)
        {
            switch (choice)
            {
                case "AC": return Interfaces.DalDefinitions.Coupling.Ac1M;
                case "DC": return Interfaces.DalDefinitions.Coupling.Dc1M;
                case "DC50R": return Interfaces.DalDefinitions.Coupling.Dc50R;
                case "GND": return Interfaces.DalDefinitions.Coupling.Gnd;
                default: return Interfaces.DalDefinitions.Coupling.Unknown;
            }
        }
    }
}
