/*
 * Shows and edits the edge choice of one digital pin in the shared TriggerSettings. A single
 * DigitalEdgePin and DigitalEdge pair holds the edge for all pins. A read shows the stored edge
 * only when this pin is the edge pin. A write of an edge moves the pair to this pin, so every
 * other pin's item then reads None.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// The edge choice of one pin. Only one pin carries an edge: choosing one on this pin clears
    /// the others.
    /// </summary>
    public class DigitalTriggerToggleItemViewModel : TriggerSettingsViewModelBase
    {
        public DigitalTriggerToggleItemViewModel(TriggerSettings settings, int pin) : base(settings)
        {
            Pin = pin;
            ChoiceListHelper.Sync(DirectionChoices, Enum.GetNames(typeof(DigitalEdge)));
        }

        public int Pin { get; }

        public string ChannelName => "D" + Pin;

        public ObservableCollection<string> DirectionChoices { get; } = new ObservableCollection<string>();

        public string Direction
        {
            // Example: with DigitalEdgePin at 2, the item for pin 2 shows the stored edge and the
            // item for pin 5 shows None.
            get => Settings.DigitalEdgePin == Pin ? Settings.DigitalEdge.ToString() : DigitalEdge.None.ToString();
            set
            {
                // Text that names no DigitalEdge member is ignored and leaves the settings
                // untouched.
                if (!Enum.TryParse(value, out DigitalEdge edge))
                {
                    return;
                }
                if (edge == DigitalEdge.None)
                {
                    // None clears the edge only when this pin owns it, with -1 meaning no pin. An
                    // edge on another pin is left as it is.
                    if (Settings.DigitalEdgePin == Pin)
                    {
                        Settings.DigitalEdgePin = -1;
                    }
                }
                else
                {
                    Settings.DigitalEdge = edge;
                    Settings.DigitalEdgePin = Pin;
                }
            }
        }
    }
}
