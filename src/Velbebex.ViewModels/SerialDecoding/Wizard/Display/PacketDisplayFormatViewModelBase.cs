/*
 * Presents a ByteDisplayType as a string for a choice list. Subclasses say where the value is read
 * and written, and the base converts between names and values in both directions.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>A packet format choice: hex, binary, decimal or ASCII.</summary>
    public abstract class PacketDisplayFormatViewModelBase : ViewModelBase
    {
        protected PacketDisplayFormatViewModelBase(SerialDecodingModel model)
        {
            Model = model;
            // Lists every enum name in declaration order.
            foreach (var n in Enum.GetNames(typeof(ByteDisplayType))) AvailableDisplayTypes.Add(n);
        }

        protected SerialDecodingModel Model { get; }

        public ObservableCollection<string> AvailableDisplayTypes { get; } = new ObservableCollection<string>();

        public string DisplayType
        {
            get => Read().ToString();
            set
            {
                // If the value is null, cannot be parsed, or there is no current edit, nothing
                // changes and no change is raised.
                if (value != null && Enum.TryParse(value, out ByteDisplayType t) && Model.Editing != null)
                {
                    Write(t);
                    RaisePropertyChanged(nameof(DisplayType));
                }
            }
        }

        protected abstract ByteDisplayType Read();

        protected abstract void Write(ByteDisplayType type);
    }
}
